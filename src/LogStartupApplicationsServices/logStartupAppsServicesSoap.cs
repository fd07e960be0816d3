namespace PCSpeedUp.LogStartupApplicationsServices {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LogStartupApplicationsServices.logStartupAppsServicesSoap")]
    public interface logStartupAppsServicesSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logStartupAppsServicesToDB", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogStartupAppsServicesToDB(PCSpeedUp.LogStartupApplicationsServices.StartupApp[] apps, string[] @params, System.AsyncCallback callback, object asyncState);
        
        bool EndlogStartupAppsServicesToDB(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logStartupAppsServicesToDB2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogStartupAppsServicesToDB2(PCSpeedUp.LogStartupApplicationsServices.StartupApp[] apps, System.AsyncCallback callback, object asyncState);
        
        PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[] EndlogStartupAppsServicesToDB2(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logStartupAppsServicesActions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogStartupAppsServicesActions(PCSpeedUp.LogStartupApplicationsServices.StartupAppAction[] apps, System.AsyncCallback callback, object asyncState);
        
        bool EndlogStartupAppsServicesActions(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/GetStartupAppsActionInfos", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginGetStartupAppsActionInfos(string[] appHashes, System.AsyncCallback callback, object asyncState);
        
        PCSpeedUp.LogStartupApplicationsServices.StartupAppActionInfo[] EndGetStartupAppsActionInfos(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logBackgroundAppsToDB", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogBackgroundAppsToDB(PCSpeedUp.LogStartupApplicationsServices.BackgroundApp[] apps, System.AsyncCallback callback, object asyncState);
        
        PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[] EndlogBackgroundAppsToDB(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logBackgroundAppsActions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogBackgroundAppsActions(PCSpeedUp.LogStartupApplicationsServices.BackgroundAppAction[] apps, System.AsyncCallback callback, object asyncState);
        
        bool EndlogBackgroundAppsActions(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logPCInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogPCInfo(PCSpeedUp.LogStartupApplicationsServices.PCInfo pcInfo, System.AsyncCallback callback, object asyncState);
        
        bool EndlogPCInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logDriveInfos", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogDriveInfos(PCSpeedUp.LogStartupApplicationsServices.DriveInfo[] drives, System.AsyncCallback callback, object asyncState);
        
        bool EndlogDriveInfos(System.IAsyncResult result);
    }
}
