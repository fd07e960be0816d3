#pragma warning disable 1591

namespace PCSpeedUp.LogStartupApplicationsServices {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logBackgroundAppsToDBCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public logBackgroundAppsToDBCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[])(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logBackgroundAppsActionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        public logBackgroundAppsActionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logPCInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        public logPCInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logDriveInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        public logDriveInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class logStartupAppsServicesSoapClient : System.ServiceModel.ClientBase<logStartupAppsServicesSoap>, logStartupAppsServicesSoap {
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate onBeginlogStartupAppsServicesActionsDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate onEndlogStartupAppsServicesActionsDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate onBeginlogBackgroundAppsToDBDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate onEndlogBackgroundAppsToDBDelegate;
        
        private System.Threading.SendOrPostCallback onlogBackgroundAppsToDBCompletedDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate onBeginlogBackgroundAppsActionsDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate onEndlogBackgroundAppsActionsDelegate;
        
        private System.Threading.SendOrPostCallback onlogBackgroundAppsActionsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate onBeginlogPCInfoDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate onEndlogPCInfoDelegate;
        
        private System.Threading.SendOrPostCallback onlogPCInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate onBeginlogDriveInfosDelegate;
        
        private System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate onEndlogDriveInfosDelegate;
        
        private System.Threading.SendOrPostCallback onlogDriveInfosCompletedDelegate;
        
        public event System.EventHandler<logBackgroundAppsToDBCompletedEventArgs> logBackgroundAppsToDBCompleted;
        
        public event System.EventHandler<logBackgroundAppsActionsCompletedEventArgs> logBackgroundAppsActionsCompleted;
        
        public event System.EventHandler<logPCInfoCompletedEventArgs> logPCInfoCompleted;
        
        public event System.EventHandler<logDriveInfosCompletedEventArgs> logDriveInfosCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogStartupAppsServicesToDB(PCSpeedUp.LogStartupApplicationsServices.StartupApp[] apps, string[] @params, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogStartupAppsServicesToDB(apps, @params, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool logStartupAppsServicesSoap.EndlogStartupAppsServicesToDB(System.IAsyncResult result) {
            return base.Channel.EndlogStartupAppsServicesToDB(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogStartupAppsServicesToDB2(PCSpeedUp.LogStartupApplicationsServices.StartupApp[] apps, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogStartupAppsServicesToDB2(apps, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[] logStartupAppsServicesSoap.EndlogStartupAppsServicesToDB2(System.IAsyncResult result) {
            return base.Channel.EndlogStartupAppsServicesToDB2(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogStartupAppsServicesActions(PCSpeedUp.LogStartupApplicationsServices.StartupAppAction[] apps, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogStartupAppsServicesActions(apps, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool logStartupAppsServicesSoap.EndlogStartupAppsServicesActions(System.IAsyncResult result) {
            return base.Channel.EndlogStartupAppsServicesActions(result);
        }
        
        private System.IAsyncResult OnBeginlogStartupAppsServicesActions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            PCSpeedUp.LogStartupApplicationsServices.StartupAppAction[] apps = ((PCSpeedUp.LogStartupApplicationsServices.StartupAppAction[])(inValues[0]));
            return ((logStartupAppsServicesSoap)(this)).BeginlogStartupAppsServicesActions(apps, callback, asyncState);
        }
        
        private object[] OnEndlogStartupAppsServicesActions(System.IAsyncResult result) {
            bool retVal = ((logStartupAppsServicesSoap)(this)).EndlogStartupAppsServicesActions(result);
            return new object[] {
                    retVal};
        }
        
        public void logStartupAppsServicesActionsAsync(PCSpeedUp.LogStartupApplicationsServices.StartupAppAction[] apps) {
            if ((this.onBeginlogStartupAppsServicesActionsDelegate == null)) {
                this.onBeginlogStartupAppsServicesActionsDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate(this.OnBeginlogStartupAppsServicesActions);
            }
            if ((this.onEndlogStartupAppsServicesActionsDelegate == null)) {
                this.onEndlogStartupAppsServicesActionsDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate(this.OnEndlogStartupAppsServicesActions);
            }
            base.InvokeAsync(this.onBeginlogStartupAppsServicesActionsDelegate, new object[] {
                        apps}, this.onEndlogStartupAppsServicesActionsDelegate, null, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginGetStartupAppsActionInfos(string[] appHashes, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetStartupAppsActionInfos(appHashes, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LogStartupApplicationsServices.StartupAppActionInfo[] logStartupAppsServicesSoap.EndGetStartupAppsActionInfos(System.IAsyncResult result) {
            return base.Channel.EndGetStartupAppsActionInfos(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogBackgroundAppsToDB(PCSpeedUp.LogStartupApplicationsServices.BackgroundApp[] apps, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogBackgroundAppsToDB(apps, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[] logStartupAppsServicesSoap.EndlogBackgroundAppsToDB(System.IAsyncResult result) {
            return base.Channel.EndlogBackgroundAppsToDB(result);
        }
        
        private System.IAsyncResult OnBeginlogBackgroundAppsToDB(object[] inValues, System.AsyncCallback callback, object asyncState) {
            PCSpeedUp.LogStartupApplicationsServices.BackgroundApp[] apps = ((PCSpeedUp.LogStartupApplicationsServices.BackgroundApp[])(inValues[0]));
            return ((logStartupAppsServicesSoap)(this)).BeginlogBackgroundAppsToDB(apps, callback, asyncState);
        }
        
        private object[] OnEndlogBackgroundAppsToDB(System.IAsyncResult result) {
            PCSpeedUp.LogStartupApplicationsServices.StartupAppResult[] retVal = ((logStartupAppsServicesSoap)(this)).EndlogBackgroundAppsToDB(result);
            return new object[] {
                    retVal};
        }
        
        private void OnlogBackgroundAppsToDBCompleted(object state) {
            if ((this.logBackgroundAppsToDBCompleted != null)) {
                System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.logBackgroundAppsToDBCompleted(this, new logBackgroundAppsToDBCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void logBackgroundAppsToDBAsync(PCSpeedUp.LogStartupApplicationsServices.BackgroundApp[] apps) {
            if ((this.onBeginlogBackgroundAppsToDBDelegate == null)) {
                this.onBeginlogBackgroundAppsToDBDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate(this.OnBeginlogBackgroundAppsToDB);
            }
            if ((this.onEndlogBackgroundAppsToDBDelegate == null)) {
                this.onEndlogBackgroundAppsToDBDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate(this.OnEndlogBackgroundAppsToDB);
            }
            if ((this.onlogBackgroundAppsToDBCompletedDelegate == null)) {
                this.onlogBackgroundAppsToDBCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnlogBackgroundAppsToDBCompleted);
            }
            base.InvokeAsync(this.onBeginlogBackgroundAppsToDBDelegate, new object[] {
                        apps}, this.onEndlogBackgroundAppsToDBDelegate, this.onlogBackgroundAppsToDBCompletedDelegate, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogBackgroundAppsActions(PCSpeedUp.LogStartupApplicationsServices.BackgroundAppAction[] apps, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogBackgroundAppsActions(apps, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool logStartupAppsServicesSoap.EndlogBackgroundAppsActions(System.IAsyncResult result) {
            return base.Channel.EndlogBackgroundAppsActions(result);
        }
        
        private System.IAsyncResult OnBeginlogBackgroundAppsActions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            PCSpeedUp.LogStartupApplicationsServices.BackgroundAppAction[] apps = ((PCSpeedUp.LogStartupApplicationsServices.BackgroundAppAction[])(inValues[0]));
            return ((logStartupAppsServicesSoap)(this)).BeginlogBackgroundAppsActions(apps, callback, asyncState);
        }
        
        private object[] OnEndlogBackgroundAppsActions(System.IAsyncResult result) {
            bool retVal = ((logStartupAppsServicesSoap)(this)).EndlogBackgroundAppsActions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnlogBackgroundAppsActionsCompleted(object state) {
            if ((this.logBackgroundAppsActionsCompleted != null)) {
                System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.logBackgroundAppsActionsCompleted(this, new logBackgroundAppsActionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void logBackgroundAppsActionsAsync(PCSpeedUp.LogStartupApplicationsServices.BackgroundAppAction[] apps) {
            if ((this.onBeginlogBackgroundAppsActionsDelegate == null)) {
                this.onBeginlogBackgroundAppsActionsDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate(this.OnBeginlogBackgroundAppsActions);
            }
            if ((this.onEndlogBackgroundAppsActionsDelegate == null)) {
                this.onEndlogBackgroundAppsActionsDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate(this.OnEndlogBackgroundAppsActions);
            }
            if ((this.onlogBackgroundAppsActionsCompletedDelegate == null)) {
                this.onlogBackgroundAppsActionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnlogBackgroundAppsActionsCompleted);
            }
            base.InvokeAsync(this.onBeginlogBackgroundAppsActionsDelegate, new object[] {
                        apps}, this.onEndlogBackgroundAppsActionsDelegate, this.onlogBackgroundAppsActionsCompletedDelegate, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogPCInfo(PCSpeedUp.LogStartupApplicationsServices.PCInfo pcInfo, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogPCInfo(pcInfo, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool logStartupAppsServicesSoap.EndlogPCInfo(System.IAsyncResult result) {
            return base.Channel.EndlogPCInfo(result);
        }
        
        private System.IAsyncResult OnBeginlogPCInfo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            PCSpeedUp.LogStartupApplicationsServices.PCInfo pcInfo = ((PCSpeedUp.LogStartupApplicationsServices.PCInfo)(inValues[0]));
            return ((logStartupAppsServicesSoap)(this)).BeginlogPCInfo(pcInfo, callback, asyncState);
        }
        
        private object[] OnEndlogPCInfo(System.IAsyncResult result) {
            bool retVal = ((logStartupAppsServicesSoap)(this)).EndlogPCInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnlogPCInfoCompleted(object state) {
            if ((this.logPCInfoCompleted != null)) {
                System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.logPCInfoCompleted(this, new logPCInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void logPCInfoAsync(PCSpeedUp.LogStartupApplicationsServices.PCInfo pcInfo) {
            if ((this.onBeginlogPCInfoDelegate == null)) {
                this.onBeginlogPCInfoDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate(this.OnBeginlogPCInfo);
            }
            if ((this.onEndlogPCInfoDelegate == null)) {
                this.onEndlogPCInfoDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate(this.OnEndlogPCInfo);
            }
            if ((this.onlogPCInfoCompletedDelegate == null)) {
                this.onlogPCInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnlogPCInfoCompleted);
            }
            base.InvokeAsync(this.onBeginlogPCInfoDelegate, new object[] {
                        pcInfo}, this.onEndlogPCInfoDelegate, this.onlogPCInfoCompletedDelegate, null);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult logStartupAppsServicesSoap.BeginlogDriveInfos(PCSpeedUp.LogStartupApplicationsServices.DriveInfo[] drives, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginlogDriveInfos(drives, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool logStartupAppsServicesSoap.EndlogDriveInfos(System.IAsyncResult result) {
            return base.Channel.EndlogDriveInfos(result);
        }
        
        private System.IAsyncResult OnBeginlogDriveInfos(object[] inValues, System.AsyncCallback callback, object asyncState) {
            PCSpeedUp.LogStartupApplicationsServices.DriveInfo[] drives = ((PCSpeedUp.LogStartupApplicationsServices.DriveInfo[])(inValues[0]));
            return ((logStartupAppsServicesSoap)(this)).BeginlogDriveInfos(drives, callback, asyncState);
        }
        
        private object[] OnEndlogDriveInfos(System.IAsyncResult result) {
            bool retVal = ((logStartupAppsServicesSoap)(this)).EndlogDriveInfos(result);
            return new object[] {
                    retVal};
        }
        
        private void OnlogDriveInfosCompleted(object state) {
            if ((this.logDriveInfosCompleted != null)) {
                System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.logDriveInfosCompleted(this, new logDriveInfosCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void logDriveInfosAsync(PCSpeedUp.LogStartupApplicationsServices.DriveInfo[] drives) {
            if ((this.onBeginlogDriveInfosDelegate == null)) {
                this.onBeginlogDriveInfosDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.BeginOperationDelegate(this.OnBeginlogDriveInfos);
            }
            if ((this.onEndlogDriveInfosDelegate == null)) {
                this.onEndlogDriveInfosDelegate = new System.ServiceModel.ClientBase<logStartupAppsServicesSoap>.EndOperationDelegate(this.OnEndlogDriveInfos);
            }
            if ((this.onlogDriveInfosCompletedDelegate == null)) {
                this.onlogDriveInfosCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnlogDriveInfosCompleted);
            }
            base.InvokeAsync(this.onBeginlogDriveInfosDelegate, new object[] {
                        drives}, this.onEndlogDriveInfosDelegate, this.onlogDriveInfosCompletedDelegate, null);
        }
        
        public logStartupAppsServicesSoapClient() : 
                base(PCSpeedUp.Misc.ServiceEndpoint.GetBinding("LogStartupApplicationsServices.logStartupAppsServicesSoap"), PCSpeedUp.Misc.ServiceEndpoint.GetAddress("LogStartupApplicationsServices.logStartupAppsServicesSoap")) {
        }
    }
}

#pragma warning restore 1591
