#pragma warning disable 1591

namespace PCSpeedUp.LogError {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logErrorCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public logErrorCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logErrorSoapClient : System.ServiceModel.ClientBase<logErrorSoap>, logErrorSoap {
        
        private System.ServiceModel.ClientBase<logErrorSoap>.BeginOperationDelegate onBeginlogErrorDelegate;
        
        private System.ServiceModel.ClientBase<logErrorSoap>.EndOperationDelegate onEndlogErrorDelegate;
        
        private System.Threading.SendOrPostCallback onlogErrorCompletedDelegate;
        
        private System.ServiceModel.ClientBase<logErrorSoap>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<logErrorSoap>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<logErrorSoap>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<logErrorSoap>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }

        public event System.EventHandler<logErrorCompletedEventArgs> logErrorCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logErrorSoap.BeginlogError(string errorMessage, string uniqueID, string clientInfo, string userMessage, int severity, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogError(errorMessage, uniqueID, clientInfo, userMessage, severity, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int logErrorSoap.EndlogError(System.IAsyncResult result) {
            return base.Channel.EndlogError(result);
        }
        
        private System.IAsyncResult OnBeginlogError(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string errorMessage = ((string)(inValues[0]));
            string uniqueID = ((string)(inValues[1]));
            string clientInfo = ((string)(inValues[2]));
            string userMessage = ((string)(inValues[3]));
            int severity = ((int)(inValues[4]));
            return ((logErrorSoap)(this)).BeginlogError(errorMessage, uniqueID, clientInfo, userMessage, severity, callback, asyncState);
        }
        
        private object[] OnEndlogError(System.IAsyncResult result) {
            int retVal = ((logErrorSoap)(this)).EndlogError(result);
            return new object[] {
                    retVal};
        }
        
        private void OnlogErrorCompleted(object state) {
            if ((this.logErrorCompleted != null)) {
                System.ServiceModel.ClientBase<logErrorSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logErrorSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.logErrorCompleted(this, new logErrorCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void logErrorAsync(string errorMessage, string uniqueID, string clientInfo, string userMessage, int severity) {
            this.logErrorAsync(errorMessage, uniqueID, clientInfo, userMessage, severity, null);
        }
        
        public void logErrorAsync(string errorMessage, string uniqueID, string clientInfo, string userMessage, int severity, object userState) {
            if ((this.onBeginlogErrorDelegate == null)) {
                this.onBeginlogErrorDelegate = new System.ServiceModel.ClientBase<logErrorSoap>.BeginOperationDelegate(this.OnBeginlogError);
            }
            if ((this.onEndlogErrorDelegate == null)) {
                this.onEndlogErrorDelegate = new System.ServiceModel.ClientBase<logErrorSoap>.EndOperationDelegate(this.OnEndlogError);
            }
            if ((this.onlogErrorCompletedDelegate == null)) {
                this.onlogErrorCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnlogErrorCompleted);
            }
            base.InvokeAsync(this.onBeginlogErrorDelegate, new object[] {
                        errorMessage,
                        uniqueID,
                        clientInfo,
                        userMessage,
                        severity}, this.onEndlogErrorDelegate, this.onlogErrorCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<logErrorSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logErrorSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<logErrorSoap>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<logErrorSoap>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<logErrorSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logErrorSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<logErrorSoap>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<logErrorSoap>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        public logErrorSoapClient() : 
                base(PCSpeedUp.Misc.ServiceEndpoint.GetBinding("LogError.logErrorSoap"), PCSpeedUp.Misc.ServiceEndpoint.GetAddress("LogError.logErrorSoap")) {
        }
        
        public logErrorSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        protected override logErrorSoap CreateChannel() {
            return new logErrorSoapClientChannel(this);
        }

        private class logErrorSoapClientChannel : ChannelBase<logErrorSoap>, logErrorSoap {
            
            public logErrorSoapClientChannel(System.ServiceModel.ClientBase<logErrorSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginlogError(string errorMessage, string uniqueID, string clientInfo, string userMessage, int severity, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = errorMessage;
                _args[1] = uniqueID;
                _args[2] = clientInfo;
                _args[3] = userMessage;
                _args[4] = severity;
                System.IAsyncResult _result = base.BeginInvoke("logError", _args, callback, asyncState);
                return _result;
            }
            
            public int EndlogError(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("logError", _args, result)));
                return _result;
            }
        }
    }
}

#pragma warning restore 1591
