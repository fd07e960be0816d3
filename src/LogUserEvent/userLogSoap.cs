namespace PCSpeedUp.LogUserEvent {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LogUserEvent.userLogSoap")]
    public interface userLogSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogEvent(string uniqueID, string eventName, string eventValue, System.AsyncCallback callback, object asyncState);
        
        void EndlogEvent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/logEvent2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.IAsyncResult BeginlogEvent2(string uniqueID, string eventName, string eventValue, byte productID, System.AsyncCallback callback, object asyncState);
        
        void EndlogEvent2(System.IAsyncResult result);
    }
}
