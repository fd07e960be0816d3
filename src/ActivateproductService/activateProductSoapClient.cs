#pragma warning disable 1591

namespace PCSpeedUp.ActivateproductService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class activateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public activateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class activateProductSoapClient : System.ServiceModel.ClientBase<activateProductSoap>, activateProductSoap {
        
        private System.ServiceModel.ClientBase<activateProductSoap>.BeginOperationDelegate onBeginactivateDelegate;
        
        private System.ServiceModel.ClientBase<activateProductSoap>.EndOperationDelegate onEndactivateDelegate;
        
        private System.Threading.SendOrPostCallback onactivateCompletedDelegate;
        
        public event System.EventHandler<activateCompletedEventArgs> activateCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult activateProductSoap.Beginactivate(PCSpeedUp.ActivateproductService.activateRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.Beginactivate(request, callback, asyncState);
        }
        
        private System.IAsyncResult Beginactivate(string code, System.AsyncCallback callback, object asyncState) {
            PCSpeedUp.ActivateproductService.activateRequest inValue = new PCSpeedUp.ActivateproductService.activateRequest();
            inValue.Body = new PCSpeedUp.ActivateproductService.activateRequestBody();
            inValue.Body.code = code;
            return ((activateProductSoap)(this)).Beginactivate(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.ActivateproductService.activateResponse activateProductSoap.Endactivate(System.IAsyncResult result) {
            return base.Channel.Endactivate(result);
        }
        
        private bool Endactivate(System.IAsyncResult result) {
            PCSpeedUp.ActivateproductService.activateResponse retVal = ((activateProductSoap)(this)).Endactivate(result);
            return retVal.Body.activateResult;
        }
        
        private System.IAsyncResult OnBeginactivate(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string code = ((string)(inValues[0]));
            return this.Beginactivate(code, callback, asyncState);
        }
        
        private object[] OnEndactivate(System.IAsyncResult result) {
            bool retVal = this.Endactivate(result);
            return new object[] {
                    retVal};
        }
        
        private void OnactivateCompleted(object state) {
            if ((this.activateCompleted != null)) {
                System.ServiceModel.ClientBase<activateProductSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<activateProductSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.activateCompleted(this, new activateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void activateAsync(string code) {
            if ((this.onBeginactivateDelegate == null)) {
                this.onBeginactivateDelegate = new System.ServiceModel.ClientBase<activateProductSoap>.BeginOperationDelegate(this.OnBeginactivate);
            }
            if ((this.onEndactivateDelegate == null)) {
                this.onEndactivateDelegate = new System.ServiceModel.ClientBase<activateProductSoap>.EndOperationDelegate(this.OnEndactivate);
            }
            if ((this.onactivateCompletedDelegate == null)) {
                this.onactivateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnactivateCompleted);
            }
            base.InvokeAsync(this.onBeginactivateDelegate, new object[] {
                        code}, this.onEndactivateDelegate, this.onactivateCompletedDelegate, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult activateProductSoap.Beginactivate1(PCSpeedUp.ActivateproductService.activate1Request request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.Beginactivate1(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.ActivateproductService.activate1Response activateProductSoap.Endactivate1(System.IAsyncResult result) {
            return base.Channel.Endactivate1(result);
        }
        
        public activateProductSoapClient() : 
                base(PCSpeedUp.Misc.ServiceEndpoint.GetBinding("ActivateproductService.activateProductSoap"), PCSpeedUp.Misc.ServiceEndpoint.GetAddress("ActivateproductService.activateProductSoap")) {
        }
    }
}

#pragma warning restore 1591
