namespace PCSpeedUp.ActivateproductService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ActivateproductService.activateProductSoap")]
    public interface activateProductSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (activateRequest) of message activate does not match the default value (activate)
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/activate", ReplyAction="*")]
        System.IAsyncResult Beginactivate(PCSpeedUp.ActivateproductService.activateRequest request, System.AsyncCallback callback, object asyncState);
        
        PCSpeedUp.ActivateproductService.activateResponse Endactivate(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the wrapper name (activate1Request) of message activate1 does not match the default value (activate1)
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/activate1", ReplyAction="*")]
        System.IAsyncResult Beginactivate1(PCSpeedUp.ActivateproductService.activate1Request request, System.AsyncCallback callback, object asyncState);
        
        // CODEGEN: Your Operation Name has multiple return values, generating Envelope wrapper class: activate1Response
        PCSpeedUp.ActivateproductService.activate1Response Endactivate1(System.IAsyncResult result);
    }
}
