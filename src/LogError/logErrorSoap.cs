namespace PCSpeedUp.LogError {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LogError.logErrorSoap")]
    public interface logErrorSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logError", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogError(string errorMessage, string uniqueID, string clientInfo, string userMessage, int severity, System.AsyncCallback callback, object asyncState);
        
        int EndlogError(System.IAsyncResult result);
    }
}
