namespace PCSpeedUp.ProductUseService {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProductUseService.ProductUseSoap")]
    public interface ProductUseSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/ApplicationInformationOnStart", ReplyAction="*")]
        System.IAsyncResult BeginApplicationInformationOnStart(ApplicationInformationOnStartRequest request, System.AsyncCallback callback, object asyncState);
        
        ApplicationInformationOnStartResponse EndApplicationInformationOnStart(System.IAsyncResult result);
    }
}
