namespace PCSpeedUp.ProductUseService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class ApplicationInformationOnStartRequestBody {
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string uniqueID;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int productId;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string parameters;
        
        public ApplicationInformationOnStartRequestBody() {
        }
        
        public ApplicationInformationOnStartRequestBody(string uniqueID, int productId, string parameters) {
            this.uniqueID = uniqueID;
            this.productId = productId;
            this.parameters = parameters;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class ApplicationInformationOnStartResponseBody {
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ApplicationInformationOnStartResult;
        
        public ApplicationInformationOnStartResponseBody() {
        }
        
        public ApplicationInformationOnStartResponseBody(bool ApplicationInformationOnStartResult) {
            this.ApplicationInformationOnStartResult = ApplicationInformationOnStartResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ApplicationInformationOnStartRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ApplicationInformationOnStart", Namespace="http://tempuri.org/", Order=0)]
        public PCSpeedUp.ProductUseService.ApplicationInformationOnStartRequestBody Body;
        
        public ApplicationInformationOnStartRequest() {
        }
        
        public ApplicationInformationOnStartRequest(PCSpeedUp.ProductUseService.ApplicationInformationOnStartRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ApplicationInformationOnStartResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ApplicationInformationOnStartResponse", Namespace="http://tempuri.org/", Order=0)]
        public PCSpeedUp.ProductUseService.ApplicationInformationOnStartResponseBody Body;
        
        public ApplicationInformationOnStartResponse() {
        }
        
        public ApplicationInformationOnStartResponse(PCSpeedUp.ProductUseService.ApplicationInformationOnStartResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ApplicationInformationOnStartCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        public ApplicationInformationOnStartCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
