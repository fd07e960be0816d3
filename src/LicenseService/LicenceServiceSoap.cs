namespace PCSpeedUp.LicenseService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LicenseService.LicenceServiceSoap")]
    public interface LicenceServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetLicenseInformationByActivationCode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataBaseObject))]
        System.IAsyncResult BeginGetLicenseInformationByActivationCode(string activationCode, string culture, System.AsyncCallback callback, object asyncState);
        
        Licence EndGetLicenseInformationByActivationCode(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetLicenseInformationByUniqueID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataBaseObject))]
        System.IAsyncResult BeginGetLicenseInformationByUniqueID(string uniqueID, string culture, System.AsyncCallback callback, object asyncState);
        
        Licence EndGetLicenseInformationByUniqueID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetLicenseInformationByActivationCodeAndProductVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataBaseObject))]
        System.IAsyncResult BeginGetLicenseInformationByActivationCodeAndProductVersion(string activationCode, string productVersion, string culture, System.AsyncCallback callback, object asyncState);
        
        Licence EndGetLicenseInformationByActivationCodeAndProductVersion(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetLicenseInformationByUniqueIDAndProductVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataBaseObject))]
        System.IAsyncResult BeginGetLicenseInformationByUniqueIDAndProductVersion(string uniqueID, string productVersion, string culture, System.AsyncCallback callback, object asyncState);
        
        Licence EndGetLicenseInformationByUniqueIDAndProductVersion(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetLicenseForAndroid", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataBaseObject))]
        System.IAsyncResult BeginGetLicenseForAndroid(string tokenID, string subscriptionID, System.AsyncCallback callback, object asyncState);
        
        Activation EndGetLicenseForAndroid(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetActivationForSecondProduct", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataBaseObject))]
        System.IAsyncResult BeginGetActivationForSecondProduct(string activationCode, int productID, System.AsyncCallback callback, object asyncState);
        
        Activation EndGetActivationForSecondProduct(System.IAsyncResult result);
    }
}
