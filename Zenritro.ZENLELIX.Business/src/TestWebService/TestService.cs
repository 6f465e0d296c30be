namespace Zenritro.ZENLELIX.Business.TestWebService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void LoginUserCompletedEventHandler(object sender, LoginUserCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetBatchInfoCompletedEventHandler(object sender, GetBatchInfoCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetBatchListForSchoolCompletedEventHandler(object sender, GetBatchListForSchoolCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void OpenTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void StartTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void EndTestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void DownloadTestSetCompletedEventHandler(object sender, DownloadTestSetCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void DownloadBatchCompletedEventHandler(object sender, DownloadBatchCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void UploadTestSetCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetServerTimeCompletedEventHandler(object sender, GetServerTimeCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetServerUtcTimeCompletedEventHandler(object sender, GetServerUtcTimeCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void OpenTest2CompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void StartTest2CompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void EndTest2CompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void UploadTestSetByAdminCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void DownloadBatch2CompletedEventHandler(object sender, DownloadBatch2CompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void DownloadTutorialCompletedEventHandler(object sender, DownloadTutorialCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void ResetBatchDownloadTimeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TestServiceSoap", Namespace="http://pilot.test.example/")]
    public partial class TestService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/LoginUser", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool LoginUser(string userName, string passwordHash) {
            object[] results = this.Invoke("LoginUser", new object[] {
                        userName, passwordHash});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/DownloadBatch", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownloadBatch([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<long> testCampaignContainerId, string userName, string passwordHash) {
            object[] results = this.Invoke("DownloadBatch", new object[] {
                        testCampaignContainerId, userName, passwordHash});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/DownloadTestSet", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownloadTestSet(string userName, string passwordHash, string testKey) {
            object[] results = this.Invoke("DownloadTestSet", new object[] {
                        userName, passwordHash, testKey});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/OpenTest", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void OpenTest(string testKey, string studentKey, long testId) {
            this.Invoke("OpenTest", new object[] {
                        testKey, studentKey, testId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/StartTest", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartTest(string testKey, string studentKey, long testId) {
            this.Invoke("StartTest", new object[] {
                        testKey, studentKey, testId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/EndTest", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EndTest(string testKey, string studentKey, long testId) {
            this.Invoke("EndTest", new object[] {
                        testKey, studentKey, testId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/UploadTestSet", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadTestSet(string testKey, string studentKey, string testSet) {
            this.Invoke("UploadTestSet", new object[] {
                        testKey, studentKey, testSet});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/GetServerTime", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetServerTime() {
            object[] results = this.Invoke("GetServerTime", new object[] {});
            return ((System.DateTime)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/GetServerUtcTime", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetServerUtcTime() {
            object[] results = this.Invoke("GetServerUtcTime", new object[] {});
            return ((System.DateTime)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/OpenTest2", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void OpenTest2(string testKey, string studentKey, System.Guid testId) {
            this.Invoke("OpenTest2", new object[] {
                        testKey, studentKey, testId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/StartTest2", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartTest2(string testKey, string studentKey, System.Guid testId) {
            this.Invoke("StartTest2", new object[] {
                        testKey, studentKey, testId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/EndTest2", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EndTest2(string testKey, string studentKey, System.Guid testId) {
            this.Invoke("EndTest2", new object[] {
                        testKey, studentKey, testId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/UploadTestSetByAdmin", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadTestSetByAdmin(string login, string password, string testKey, string testSet) {
            this.Invoke("UploadTestSetByAdmin", new object[] {
                        login, password, testKey, testSet});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/DownloadBatch2", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Zenritro.ZENLELIX.Business.ModelCP2.BatchStream DownloadBatch2([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<long> testCampaignContainerId, string userName, string passwordHash) {
            object[] results = this.Invoke("DownloadBatch2", new object[] {
                        testCampaignContainerId, userName, passwordHash});
            return ((Zenritro.ZENLELIX.Business.ModelCP2.BatchStream)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/DownloadTutorial", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Zenritro.ZENLELIX.Business.ModelCP2.BatchStream DownloadTutorial() {
            object[] results = this.Invoke("DownloadTutorial", new object[] {});
            return ((Zenritro.ZENLELIX.Business.ModelCP2.BatchStream)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/GetBatchListForSchool", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Zenritro.ZENLELIX.Business.ModelCP2.GetBatchListForSchoolClient_Result[] GetBatchListForSchool([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<long> schoolId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<long> redizo) {
            object[] results = this.Invoke("GetBatchListForSchool", new object[] {
                        schoolId, redizo});
            return ((Zenritro.ZENLELIX.Business.ModelCP2.GetBatchListForSchoolClient_Result[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/GetBatchInfo", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Zenritro.ZENLELIX.Business.ModelCP2.BatchInfo GetBatchInfo(string testkey, string studentkey) {
            object[] results = this.Invoke("GetBatchInfo", new object[] {
                        testkey, studentkey});
            return ((Zenritro.ZENLELIX.Business.ModelCP2.BatchInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://pilot.test.example/ResetBatchDownloadTime", RequestNamespace="http://pilot.test.example/", ResponseNamespace="http://pilot.test.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResetBatchDownloadTime(System.Guid batchId) {
            this.Invoke("ResetBatchDownloadTime", new object[] {
                        batchId});
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LoginUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LoginUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DownloadTestSetCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DownloadTestSetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DownloadBatchCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DownloadBatchCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetServerTimeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetServerTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.DateTime Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.DateTime)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetServerUtcTimeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetServerUtcTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.DateTime Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.DateTime)(this.results[0]));
            }
        }
    }
}
