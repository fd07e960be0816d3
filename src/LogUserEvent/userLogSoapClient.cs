#pragma warning disable 1591

namespace PCSpeedUp.LogUserEvent {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class userLogSoapClient : System.ServiceModel.ClientBase<userLogSoap>, userLogSoap {
        
        private System.ServiceModel.ClientBase<userLogSoap>.BeginOperationDelegate onBeginlogEvent2Delegate;
        
        private System.ServiceModel.ClientBase<userLogSoap>.EndOperationDelegate onEndlogEvent2Delegate;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult userLogSoap.BeginlogEvent(string uniqueID, string eventName, string eventValue, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogEvent(uniqueID, eventName, eventValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void userLogSoap.EndlogEvent(System.IAsyncResult result) {
            base.Channel.EndlogEvent(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult userLogSoap.BeginlogEvent2(string uniqueID, string eventName, string eventValue, byte productID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogEvent2(uniqueID, eventName, eventValue, productID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void userLogSoap.EndlogEvent2(System.IAsyncResult result) {
            base.Channel.EndlogEvent2(result);
        }
        
        private System.IAsyncResult OnBeginlogEvent2(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string uniqueID = ((string)(inValues[0]));
            string eventName = ((string)(inValues[1]));
            string eventValue = ((string)(inValues[2]));
            byte productID = ((byte)(inValues[3]));
            return ((userLogSoap)(this)).BeginlogEvent2(uniqueID, eventName, eventValue, productID, callback, asyncState);
        }
        
        private object[] OnEndlogEvent2(System.IAsyncResult result) {
            ((userLogSoap)(this)).EndlogEvent2(result);
            return null;
        }
        
        public void logEvent2Async(string uniqueID, string eventName, string eventValue, byte productID) {
            if ((this.onBeginlogEvent2Delegate == null)) {
                this.onBeginlogEvent2Delegate = new System.ServiceModel.ClientBase<userLogSoap>.BeginOperationDelegate(this.OnBeginlogEvent2);
            }
            if ((this.onEndlogEvent2Delegate == null)) {
                this.onEndlogEvent2Delegate = new System.ServiceModel.ClientBase<userLogSoap>.EndOperationDelegate(this.OnEndlogEvent2);
            }
            base.InvokeAsync(this.onBeginlogEvent2Delegate, new object[] {
                        uniqueID,
                        eventName,
                        eventValue,
                        productID}, this.onEndlogEvent2Delegate, null, null);
        }
        
        public userLogSoapClient() : 
                base(PCSpeedUp.Misc.ServiceEndpoint.GetBinding("LogUserEvent.userLogSoap"), PCSpeedUp.Misc.ServiceEndpoint.GetAddress("LogUserEvent.userLogSoap")) {
        }
    }
}

#pragma warning restore 1591
