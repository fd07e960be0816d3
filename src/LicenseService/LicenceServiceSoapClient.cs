namespace PCSpeedUp.LicenseService {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Net;
    using System.Security;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class LicenceServiceSoapClient : System.ServiceModel.ClientBase<LicenceServiceSoap>, LicenceServiceSoap {
        
        private BeginOperationDelegate onBeginGetLicenseInformationByActivationCodeDelegate;
        
        private EndOperationDelegate onEndGetLicenseInformationByActivationCodeDelegate;
        
        private System.Threading.SendOrPostCallback onGetLicenseInformationByActivationCodeCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetLicenseInformationByUniqueIDDelegate;
        
        private EndOperationDelegate onEndGetLicenseInformationByUniqueIDDelegate;
        
        private System.Threading.SendOrPostCallback onGetLicenseInformationByUniqueIDCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetLicenseInformationByActivationCodeAndProductVersionDelegate;
        
        private EndOperationDelegate onEndGetLicenseInformationByActivationCodeAndProductVersionDelegate;
        
        private System.Threading.SendOrPostCallback onGetLicenseInformationByActivationCodeAndProductVersionCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetLicenseInformationByUniqueIDAndProductVersionDelegate;
        
        private EndOperationDelegate onEndGetLicenseInformationByUniqueIDAndProductVersionDelegate;
        
        private System.Threading.SendOrPostCallback onGetLicenseInformationByUniqueIDAndProductVersionCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetLicenseForAndroidDelegate;
        
        private EndOperationDelegate onEndGetLicenseForAndroidDelegate;
        
        private System.Threading.SendOrPostCallback onGetLicenseForAndroidCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetActivationForSecondProductDelegate;
        
        private EndOperationDelegate onEndGetActivationForSecondProductDelegate;
        
        private System.Threading.SendOrPostCallback onGetActivationForSecondProductCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public LicenceServiceSoapClient() {
        }
        
        public LicenceServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicenceServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenceServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenceServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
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
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpCookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<GetLicenseInformationByActivationCodeCompletedEventArgs> GetLicenseInformationByActivationCodeCompleted;
        
        public event System.EventHandler<GetLicenseInformationByUniqueIDCompletedEventArgs> GetLicenseInformationByUniqueIDCompleted;
        
        public event System.EventHandler<GetLicenseInformationByActivationCodeAndProductVersionCompletedEventArgs> GetLicenseInformationByActivationCodeAndProductVersionCompleted;
        
        public event System.EventHandler<GetLicenseInformationByUniqueIDAndProductVersionCompletedEventArgs> GetLicenseInformationByUniqueIDAndProductVersionCompleted;
        
        public event System.EventHandler<GetLicenseForAndroidCompletedEventArgs> GetLicenseForAndroidCompleted;
        
        public event System.EventHandler<GetActivationForSecondProductCompletedEventArgs> GetActivationForSecondProductCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult LicenceServiceSoap.BeginGetLicenseInformationByActivationCode(string activationCode, string culture, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLicenseInformationByActivationCode(activationCode, culture, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LicenseService.Licence LicenceServiceSoap.EndGetLicenseInformationByActivationCode(System.IAsyncResult result) {
            return base.Channel.EndGetLicenseInformationByActivationCode(result);
        }
        
        private System.IAsyncResult OnBeginGetLicenseInformationByActivationCode(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string activationCode = ((string)(inValues[0]));
            string culture = ((string)(inValues[1]));
            return ((LicenceServiceSoap)(this)).BeginGetLicenseInformationByActivationCode(activationCode, culture, callback, asyncState);
        }
        
        private object[] OnEndGetLicenseInformationByActivationCode(System.IAsyncResult result) {
            PCSpeedUp.LicenseService.Licence retVal = ((LicenceServiceSoap)(this)).EndGetLicenseInformationByActivationCode(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLicenseInformationByActivationCodeCompleted(object state) {
            if ((this.GetLicenseInformationByActivationCodeCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLicenseInformationByActivationCodeCompleted(this, new GetLicenseInformationByActivationCodeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLicenseInformationByActivationCodeAsync(string activationCode, string culture) {
            this.GetLicenseInformationByActivationCodeAsync(activationCode, culture, null);
        }
        
        public void GetLicenseInformationByActivationCodeAsync(string activationCode, string culture, object userState) {
            if ((this.onBeginGetLicenseInformationByActivationCodeDelegate == null)) {
                this.onBeginGetLicenseInformationByActivationCodeDelegate = new BeginOperationDelegate(this.OnBeginGetLicenseInformationByActivationCode);
            }
            if ((this.onEndGetLicenseInformationByActivationCodeDelegate == null)) {
                this.onEndGetLicenseInformationByActivationCodeDelegate = new EndOperationDelegate(this.OnEndGetLicenseInformationByActivationCode);
            }
            if ((this.onGetLicenseInformationByActivationCodeCompletedDelegate == null)) {
                this.onGetLicenseInformationByActivationCodeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLicenseInformationByActivationCodeCompleted);
            }
            base.InvokeAsync(this.onBeginGetLicenseInformationByActivationCodeDelegate, new object[] {
                        activationCode,
                        culture}, this.onEndGetLicenseInformationByActivationCodeDelegate, this.onGetLicenseInformationByActivationCodeCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult LicenceServiceSoap.BeginGetLicenseInformationByUniqueID(string uniqueID, string culture, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLicenseInformationByUniqueID(uniqueID, culture, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LicenseService.Licence LicenceServiceSoap.EndGetLicenseInformationByUniqueID(System.IAsyncResult result) {
            return base.Channel.EndGetLicenseInformationByUniqueID(result);
        }
        
        private System.IAsyncResult OnBeginGetLicenseInformationByUniqueID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string uniqueID = ((string)(inValues[0]));
            string culture = ((string)(inValues[1]));
            return ((LicenceServiceSoap)(this)).BeginGetLicenseInformationByUniqueID(uniqueID, culture, callback, asyncState);
        }
        
        private object[] OnEndGetLicenseInformationByUniqueID(System.IAsyncResult result) {
            PCSpeedUp.LicenseService.Licence retVal = ((LicenceServiceSoap)(this)).EndGetLicenseInformationByUniqueID(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLicenseInformationByUniqueIDCompleted(object state) {
            if ((this.GetLicenseInformationByUniqueIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLicenseInformationByUniqueIDCompleted(this, new GetLicenseInformationByUniqueIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLicenseInformationByUniqueIDAsync(string uniqueID, string culture) {
            this.GetLicenseInformationByUniqueIDAsync(uniqueID, culture, null);
        }
        
        public void GetLicenseInformationByUniqueIDAsync(string uniqueID, string culture, object userState) {
            if ((this.onBeginGetLicenseInformationByUniqueIDDelegate == null)) {
                this.onBeginGetLicenseInformationByUniqueIDDelegate = new BeginOperationDelegate(this.OnBeginGetLicenseInformationByUniqueID);
            }
            if ((this.onEndGetLicenseInformationByUniqueIDDelegate == null)) {
                this.onEndGetLicenseInformationByUniqueIDDelegate = new EndOperationDelegate(this.OnEndGetLicenseInformationByUniqueID);
            }
            if ((this.onGetLicenseInformationByUniqueIDCompletedDelegate == null)) {
                this.onGetLicenseInformationByUniqueIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLicenseInformationByUniqueIDCompleted);
            }
            base.InvokeAsync(this.onBeginGetLicenseInformationByUniqueIDDelegate, new object[] {
                        uniqueID,
                        culture}, this.onEndGetLicenseInformationByUniqueIDDelegate, this.onGetLicenseInformationByUniqueIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult LicenceServiceSoap.BeginGetLicenseInformationByActivationCodeAndProductVersion(string activationCode, string productVersion, string culture, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLicenseInformationByActivationCodeAndProductVersion(activationCode, productVersion, culture, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LicenseService.Licence LicenceServiceSoap.EndGetLicenseInformationByActivationCodeAndProductVersion(System.IAsyncResult result) {
            return base.Channel.EndGetLicenseInformationByActivationCodeAndProductVersion(result);
        }
        
        private System.IAsyncResult OnBeginGetLicenseInformationByActivationCodeAndProductVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string activationCode = ((string)(inValues[0]));
            string productVersion = ((string)(inValues[1]));
            string culture = ((string)(inValues[2]));
            return ((LicenceServiceSoap)(this)).BeginGetLicenseInformationByActivationCodeAndProductVersion(activationCode, productVersion, culture, callback, asyncState);
        }
        
        private object[] OnEndGetLicenseInformationByActivationCodeAndProductVersion(System.IAsyncResult result) {
            PCSpeedUp.LicenseService.Licence retVal = ((LicenceServiceSoap)(this)).EndGetLicenseInformationByActivationCodeAndProductVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLicenseInformationByActivationCodeAndProductVersionCompleted(object state) {
            if ((this.GetLicenseInformationByActivationCodeAndProductVersionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLicenseInformationByActivationCodeAndProductVersionCompleted(this, new GetLicenseInformationByActivationCodeAndProductVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLicenseInformationByActivationCodeAndProductVersionAsync(string activationCode, string productVersion, string culture) {
            this.GetLicenseInformationByActivationCodeAndProductVersionAsync(activationCode, productVersion, culture, null);
        }
        
        public void GetLicenseInformationByActivationCodeAndProductVersionAsync(string activationCode, string productVersion, string culture, object userState) {
            if ((this.onBeginGetLicenseInformationByActivationCodeAndProductVersionDelegate == null)) {
                this.onBeginGetLicenseInformationByActivationCodeAndProductVersionDelegate = new BeginOperationDelegate(this.OnBeginGetLicenseInformationByActivationCodeAndProductVersion);
            }
            if ((this.onEndGetLicenseInformationByActivationCodeAndProductVersionDelegate == null)) {
                this.onEndGetLicenseInformationByActivationCodeAndProductVersionDelegate = new EndOperationDelegate(this.OnEndGetLicenseInformationByActivationCodeAndProductVersion);
            }
            if ((this.onGetLicenseInformationByActivationCodeAndProductVersionCompletedDelegate == null)) {
                this.onGetLicenseInformationByActivationCodeAndProductVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLicenseInformationByActivationCodeAndProductVersionCompleted);
            }
            base.InvokeAsync(this.onBeginGetLicenseInformationByActivationCodeAndProductVersionDelegate, new object[] {
                        activationCode,
                        productVersion,
                        culture}, this.onEndGetLicenseInformationByActivationCodeAndProductVersionDelegate, this.onGetLicenseInformationByActivationCodeAndProductVersionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult LicenceServiceSoap.BeginGetLicenseInformationByUniqueIDAndProductVersion(string uniqueID, string productVersion, string culture, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLicenseInformationByUniqueIDAndProductVersion(uniqueID, productVersion, culture, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LicenseService.Licence LicenceServiceSoap.EndGetLicenseInformationByUniqueIDAndProductVersion(System.IAsyncResult result) {
            return base.Channel.EndGetLicenseInformationByUniqueIDAndProductVersion(result);
        }
        
        private System.IAsyncResult OnBeginGetLicenseInformationByUniqueIDAndProductVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string uniqueID = ((string)(inValues[0]));
            string productVersion = ((string)(inValues[1]));
            string culture = ((string)(inValues[2]));
            return ((LicenceServiceSoap)(this)).BeginGetLicenseInformationByUniqueIDAndProductVersion(uniqueID, productVersion, culture, callback, asyncState);
        }
        
        private object[] OnEndGetLicenseInformationByUniqueIDAndProductVersion(System.IAsyncResult result) {
            PCSpeedUp.LicenseService.Licence retVal = ((LicenceServiceSoap)(this)).EndGetLicenseInformationByUniqueIDAndProductVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLicenseInformationByUniqueIDAndProductVersionCompleted(object state) {
            if ((this.GetLicenseInformationByUniqueIDAndProductVersionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLicenseInformationByUniqueIDAndProductVersionCompleted(this, new GetLicenseInformationByUniqueIDAndProductVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLicenseInformationByUniqueIDAndProductVersionAsync(string uniqueID, string productVersion, string culture) {
            this.GetLicenseInformationByUniqueIDAndProductVersionAsync(uniqueID, productVersion, culture, null);
        }
        
        public void GetLicenseInformationByUniqueIDAndProductVersionAsync(string uniqueID, string productVersion, string culture, object userState) {
            if ((this.onBeginGetLicenseInformationByUniqueIDAndProductVersionDelegate == null)) {
                this.onBeginGetLicenseInformationByUniqueIDAndProductVersionDelegate = new BeginOperationDelegate(this.OnBeginGetLicenseInformationByUniqueIDAndProductVersion);
            }
            if ((this.onEndGetLicenseInformationByUniqueIDAndProductVersionDelegate == null)) {
                this.onEndGetLicenseInformationByUniqueIDAndProductVersionDelegate = new EndOperationDelegate(this.OnEndGetLicenseInformationByUniqueIDAndProductVersion);
            }
            if ((this.onGetLicenseInformationByUniqueIDAndProductVersionCompletedDelegate == null)) {
                this.onGetLicenseInformationByUniqueIDAndProductVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLicenseInformationByUniqueIDAndProductVersionCompleted);
            }
            base.InvokeAsync(this.onBeginGetLicenseInformationByUniqueIDAndProductVersionDelegate, new object[] {
                        uniqueID,
                        productVersion,
                        culture}, this.onEndGetLicenseInformationByUniqueIDAndProductVersionDelegate, this.onGetLicenseInformationByUniqueIDAndProductVersionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult LicenceServiceSoap.BeginGetLicenseForAndroid(string tokenID, string subscriptionID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLicenseForAndroid(tokenID, subscriptionID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LicenseService.Activation LicenceServiceSoap.EndGetLicenseForAndroid(System.IAsyncResult result) {
            return base.Channel.EndGetLicenseForAndroid(result);
        }
        
        private System.IAsyncResult OnBeginGetLicenseForAndroid(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string tokenID = ((string)(inValues[0]));
            string subscriptionID = ((string)(inValues[1]));
            return ((LicenceServiceSoap)(this)).BeginGetLicenseForAndroid(tokenID, subscriptionID, callback, asyncState);
        }
        
        private object[] OnEndGetLicenseForAndroid(System.IAsyncResult result) {
            PCSpeedUp.LicenseService.Activation retVal = ((LicenceServiceSoap)(this)).EndGetLicenseForAndroid(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLicenseForAndroidCompleted(object state) {
            if ((this.GetLicenseForAndroidCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLicenseForAndroidCompleted(this, new GetLicenseForAndroidCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLicenseForAndroidAsync(string tokenID, string subscriptionID) {
            this.GetLicenseForAndroidAsync(tokenID, subscriptionID, null);
        }
        
        public void GetLicenseForAndroidAsync(string tokenID, string subscriptionID, object userState) {
            if ((this.onBeginGetLicenseForAndroidDelegate == null)) {
                this.onBeginGetLicenseForAndroidDelegate = new BeginOperationDelegate(this.OnBeginGetLicenseForAndroid);
            }
            if ((this.onEndGetLicenseForAndroidDelegate == null)) {
                this.onEndGetLicenseForAndroidDelegate = new EndOperationDelegate(this.OnEndGetLicenseForAndroid);
            }
            if ((this.onGetLicenseForAndroidCompletedDelegate == null)) {
                this.onGetLicenseForAndroidCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLicenseForAndroidCompleted);
            }
            base.InvokeAsync(this.onBeginGetLicenseForAndroidDelegate, new object[] {
                        tokenID,
                        subscriptionID}, this.onEndGetLicenseForAndroidDelegate, this.onGetLicenseForAndroidCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult LicenceServiceSoap.BeginGetActivationForSecondProduct(string activationCode, int productID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetActivationForSecondProduct(activationCode, productID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PCSpeedUp.LicenseService.Activation LicenceServiceSoap.EndGetActivationForSecondProduct(System.IAsyncResult result) {
            return base.Channel.EndGetActivationForSecondProduct(result);
        }
        
        private System.IAsyncResult OnBeginGetActivationForSecondProduct(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string activationCode = ((string)(inValues[0]));
            int productID = ((int)(inValues[1]));
            return ((LicenceServiceSoap)(this)).BeginGetActivationForSecondProduct(activationCode, productID, callback, asyncState);
        }
        
        private object[] OnEndGetActivationForSecondProduct(System.IAsyncResult result) {
            PCSpeedUp.LicenseService.Activation retVal = ((LicenceServiceSoap)(this)).EndGetActivationForSecondProduct(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetActivationForSecondProductCompleted(object state) {
            if ((this.GetActivationForSecondProductCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetActivationForSecondProductCompleted(this, new GetActivationForSecondProductCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetActivationForSecondProductAsync(string activationCode, int productID) {
            this.GetActivationForSecondProductAsync(activationCode, productID, null);
        }
        
        public void GetActivationForSecondProductAsync(string activationCode, int productID, object userState) {
            if ((this.onBeginGetActivationForSecondProductDelegate == null)) {
                this.onBeginGetActivationForSecondProductDelegate = new BeginOperationDelegate(this.OnBeginGetActivationForSecondProduct);
            }
            if ((this.onEndGetActivationForSecondProductDelegate == null)) {
                this.onEndGetActivationForSecondProductDelegate = new EndOperationDelegate(this.OnEndGetActivationForSecondProduct);
            }
            if ((this.onGetActivationForSecondProductCompletedDelegate == null)) {
                this.onGetActivationForSecondProductCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetActivationForSecondProductCompleted);
            }
            base.InvokeAsync(this.onBeginGetActivationForSecondProductDelegate, new object[] {
                        activationCode,
                        productID}, this.onEndGetActivationForSecondProductDelegate, this.onGetActivationForSecondProductCompletedDelegate, userState);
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
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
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
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override LicenceServiceSoap CreateChannel() {
            return new LicenceServiceSoapClientChannel(this);
        }
        
        private class LicenceServiceSoapClientChannel : ChannelBase<LicenceServiceSoap>, LicenceServiceSoap {
            
            public LicenceServiceSoapClientChannel(System.ServiceModel.ClientBase<LicenceServiceSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetLicenseInformationByActivationCode(string activationCode, string culture, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = activationCode;
                _args[1] = culture;
                System.IAsyncResult _result = base.BeginInvoke("GetLicenseInformationByActivationCode", _args, callback, asyncState);
                return _result;
            }
            
            public PCSpeedUp.LicenseService.Licence EndGetLicenseInformationByActivationCode(System.IAsyncResult result) {
                object[] _args = new object[0];
                PCSpeedUp.LicenseService.Licence _result = ((PCSpeedUp.LicenseService.Licence)(base.EndInvoke("GetLicenseInformationByActivationCode", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLicenseInformationByUniqueID(string uniqueID, string culture, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = uniqueID;
                _args[1] = culture;
                System.IAsyncResult _result = base.BeginInvoke("GetLicenseInformationByUniqueID", _args, callback, asyncState);
                return _result;
            }
            
            public PCSpeedUp.LicenseService.Licence EndGetLicenseInformationByUniqueID(System.IAsyncResult result) {
                object[] _args = new object[0];
                PCSpeedUp.LicenseService.Licence _result = ((PCSpeedUp.LicenseService.Licence)(base.EndInvoke("GetLicenseInformationByUniqueID", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLicenseInformationByActivationCodeAndProductVersion(string activationCode, string productVersion, string culture, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = activationCode;
                _args[1] = productVersion;
                _args[2] = culture;
                System.IAsyncResult _result = base.BeginInvoke("GetLicenseInformationByActivationCodeAndProductVersion", _args, callback, asyncState);
                return _result;
            }
            
            public PCSpeedUp.LicenseService.Licence EndGetLicenseInformationByActivationCodeAndProductVersion(System.IAsyncResult result) {
                object[] _args = new object[0];
                PCSpeedUp.LicenseService.Licence _result = ((PCSpeedUp.LicenseService.Licence)(base.EndInvoke("GetLicenseInformationByActivationCodeAndProductVersion", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLicenseInformationByUniqueIDAndProductVersion(string uniqueID, string productVersion, string culture, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = uniqueID;
                _args[1] = productVersion;
                _args[2] = culture;
                System.IAsyncResult _result = base.BeginInvoke("GetLicenseInformationByUniqueIDAndProductVersion", _args, callback, asyncState);
                return _result;
            }
            
            public PCSpeedUp.LicenseService.Licence EndGetLicenseInformationByUniqueIDAndProductVersion(System.IAsyncResult result) {
                object[] _args = new object[0];
                PCSpeedUp.LicenseService.Licence _result = ((PCSpeedUp.LicenseService.Licence)(base.EndInvoke("GetLicenseInformationByUniqueIDAndProductVersion", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLicenseForAndroid(string tokenID, string subscriptionID, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = tokenID;
                _args[1] = subscriptionID;
                System.IAsyncResult _result = base.BeginInvoke("GetLicenseForAndroid", _args, callback, asyncState);
                return _result;
            }
            
            public PCSpeedUp.LicenseService.Activation EndGetLicenseForAndroid(System.IAsyncResult result) {
                object[] _args = new object[0];
                PCSpeedUp.LicenseService.Activation _result = ((PCSpeedUp.LicenseService.Activation)(base.EndInvoke("GetLicenseForAndroid", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetActivationForSecondProduct(string activationCode, int productID, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = activationCode;
                _args[1] = productID;
                System.IAsyncResult _result = base.BeginInvoke("GetActivationForSecondProduct", _args, callback, asyncState);
                return _result;
            }
            
            public PCSpeedUp.LicenseService.Activation EndGetActivationForSecondProduct(System.IAsyncResult result) {
                object[] _args = new object[0];
                PCSpeedUp.LicenseService.Activation _result = ((PCSpeedUp.LicenseService.Activation)(base.EndInvoke("GetActivationForSecondProduct", _args, result)));
                return _result;
            }
        }
    }
}
