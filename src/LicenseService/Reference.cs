namespace PCSpeedUp.LicenseService {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum ProductType {

        /// <remarks/>
        any,

        /// <remarks/>
        pcspeedup,

        /// <remarks/>
        avanquest,

        /// <remarks/>
        drivercommander,

        /// <remarks/>
        wifiprotector,

        /// <remarks/>
        bandwidthmetter,

        /// <remarks/>
        delivery,

        /// <remarks/>
        bonuspack,

        /// <remarks/>
        fixfiles,

        /// <remarks/>
        openpdfmaker,

        /// <remarks/>
        ebook27steps,

        /// <remarks/>
        stellarphoenix,

        /// <remarks/>
        registryexpert,

        /// <remarks/>
        historysweeper,

        /// <remarks/>
        internetbooster,

        /// <remarks/>
        pccleanuppro,

        /// <remarks/>
        allhistorycleaner,

        /// <remarks/>
        wifidefender,

        /// <remarks/>
        christmasgiftcard,

        /// <remarks/>
        wifisecurityreview,

        /// <remarks/>
        toolbarblocker,

        /// <remarks/>
        dllfilesfixer,

        /// <remarks/>
        pcspeedupfree,

        /// <remarks/>
        androidrallarix,

        /// <remarks/>
        supportminimumservice,

        /// <remarks/>
        supportbasicservice,

        /// <remarks/>
        supportstandardservice,

        /// <remarks/>
        supportadvancedservice,

        /// <remarks/>
        supportcompleteservice,

        /// <remarks/>
        nejdetoav,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum RegistrationType {

        /// <remarks/>
        None,

        /// <remarks/>
        Sponsored,

        /// <remarks/>
        Paid,

        /// <remarks/>
        PCSpeedUPNormal,

        /// <remarks/>
        PCSpeedUPBonusPack,

        /// <remarks/>
        PCSpeedUPAntiVirus,

        /// <remarks/>
        PCSpeedUPWifiProtectorAntiVirus,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum MethodType {

        /// <remarks/>
        Any,

        /// <remarks/>
        BankTransfer,

        /// <remarks/>
        PayPal,

        /// <remarks/>
        Manual,

        /// <remarks/>
        SMS,

        /// <remarks/>
        CashOnDelivery,

        /// <remarks/>
        Card,

        /// <remarks/>
        SuperCash,

        /// <remarks/>
        EKonto,

        /// <remarks/>
        Competition,

        /// <remarks/>
        MPenize,

        /// <remarks/>
        UltimatePay,

        /// <remarks/>
        Boleto,

        /// <remarks/>
        DebitoBradesco,

        /// <remarks/>
        DineroMail,

        /// <remarks/>
        MojePlatba,

        /// <remarks/>
        WebMoney,

        /// <remarks/>
        Yandex,

        /// <remarks/>
        Rupay,

        /// <remarks/>
        Boku,

        /// <remarks/>
        CashByMail,

        /// <remarks/>
        InoCard,

        /// <remarks/>
        MoneyBookers,

        /// <remarks/>
        MoneyMail,

        /// <remarks/>
        Mopay,

        /// <remarks/>
        Paganet,

        /// <remarks/>
        PixelsUltimatePoints,

        /// <remarks/>
        Pecunix,

        /// <remarks/>
        PromotionalUltimateGameCard,

        /// <remarks/>
        UltimateGameCard,

        /// <remarks/>
        ToditoCard,

        /// <remarks/>
        QiwiWallet,

        /// <remarks/>
        PagoEnEfectivo,

        /// <remarks/>
        Check,

        /// <remarks/>
        iDEAL,

        /// <remarks/>
        DirectDebit,

        /// <remarks/>
        DebitCard,

        /// <remarks/>
        VisaElectron,

        /// <remarks/>
        Konbini,

        /// <remarks/>
        Paysafecard,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum ProfitCenterID {

        /// <remarks/>
        Any,

        /// <remarks/>
        Rallarix,

        /// <remarks/>
        SyveTec,

        /// <remarks/>
        Optimal,

        /// <remarks/>
        Cleverbridge,

        /// <remarks/>
        Safedownload,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum StatusType {

        /// <remarks/>
        NotValid,

        /// <remarks/>
        Valid,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum GateType {

        /// <remarks/>
        Any,

        /// <remarks/>
        Przelewy24,

        /// <remarks/>
        Optimal,

        /// <remarks/>
        PPL,

        /// <remarks/>
        Gopay,

        /// <remarks/>
        CeskaPosta,

        /// <remarks/>
        Cleverbridge,

        /// <remarks/>
        UltimatePay,

        /// <remarks/>
        SlovenskaPosta,

        /// <remarks/>
        PocztaPolska,

        /// <remarks/>
        DaoPay,

        /// <remarks/>
        PayPal,

        /// <remarks/>
        JustPay,

        /// <remarks/>
        Nochex,

        /// <remarks/>
        ClickBank,

        /// <remarks/>
        ThreePay,
    }
}
