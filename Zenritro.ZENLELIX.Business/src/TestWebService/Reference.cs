namespace Zenritro.ZENLELIX.Business.TestWebService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pilot.test.example/")]
    public partial class GetBatchListForSchool_Result {
        
        private long testCampaignContainerIdField;
        
        private string testCampaignContainerNameField;
        
        private System.DateTime testCampaignContainerStartDateField;
        
        private System.DateTime testCampaignContainerEndDateField;
        
        private System.Guid batchIdField;
        
        /// <remarks/>
        public long TestCampaignContainerId {
            get {
                return this.testCampaignContainerIdField;
            }
            set {
                this.testCampaignContainerIdField = value;
            }
        }
        
        /// <remarks/>
        public string TestCampaignContainerName {
            get {
                return this.testCampaignContainerNameField;
            }
            set {
                this.testCampaignContainerNameField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime TestCampaignContainerStartDate {
            get {
                return this.testCampaignContainerStartDateField;
            }
            set {
                this.testCampaignContainerStartDateField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime TestCampaignContainerEndDate {
            get {
                return this.testCampaignContainerEndDateField;
            }
            set {
                this.testCampaignContainerEndDateField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid BatchId {
            get {
                return this.batchIdField;
            }
            set {
                this.batchIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pilot.test.example/")]
    public partial class BatchInfo {
        
        private int redizoField;
        
        private long testCampaignContainerIdField;
        
        private string testCampaignContainerNameField;
        
        private System.DateTime testCampaignContainerStartDateField;
        
        private System.DateTime testCampaignContainerEndDateField;
        
        private System.Guid batchIdField;
        
        /// <remarks/>
        public int Redizo {
            get {
                return this.redizoField;
            }
            set {
                this.redizoField = value;
            }
        }
        
        /// <remarks/>
        public long TestCampaignContainerId {
            get {
                return this.testCampaignContainerIdField;
            }
            set {
                this.testCampaignContainerIdField = value;
            }
        }
        
        /// <remarks/>
        public string TestCampaignContainerName {
            get {
                return this.testCampaignContainerNameField;
            }
            set {
                this.testCampaignContainerNameField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime TestCampaignContainerStartDate {
            get {
                return this.testCampaignContainerStartDateField;
            }
            set {
                this.testCampaignContainerStartDateField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime TestCampaignContainerEndDate {
            get {
                return this.testCampaignContainerEndDateField;
            }
            set {
                this.testCampaignContainerEndDateField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid BatchId {
            get {
                return this.batchIdField;
            }
            set {
                this.batchIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DownloadBatch2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DownloadBatch2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Data.DataSet Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Data.DataSet)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DownloadTutorialCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DownloadTutorialCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Zenritro.ZENLELIX.Business.ModelCP2.BatchStream Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Zenritro.ZENLELIX.Business.ModelCP2.BatchStream)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetBatchListForSchoolCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetBatchListForSchoolCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetBatchListForSchool_Result[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetBatchListForSchool_Result[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetBatchInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetBatchInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public BatchInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((BatchInfo)(this.results[0]));
            }
        }
    }
}
