namespace Quanedex.ApplicationManagement.Ipc.V1 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class UpdateRequestType {
        
        private string overrideFeedUrlField;
        
        private System.Collections.Generic.List<UpdateRequestTargetType> targetField;
        
        private System.Collections.Generic.List<Quanedex.ApplicationManagement.Ipc.V1.FlagType> flagField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string OverrideFeedUrl {
            get {
                return this.overrideFeedUrlField;
            }
            set {
                this.overrideFeedUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Target")]
        public System.Collections.Generic.List<UpdateRequestTargetType> Target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Flag")]
        public System.Collections.Generic.List<Quanedex.ApplicationManagement.Ipc.V1.FlagType> Flag {
            get {
                return this.flagField;
            }
            set {
                this.flagField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class UpdateRequestTargetType {
        
        private UpdateOperationType operationField;
        
        private string targetVersionField;
        
        private string applicationField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpdateOperationType Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string TargetVersion {
            get {
                return this.targetVersionField;
            }
            set {
                this.targetVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string application {
            get {
                return this.applicationField;
            }
            set {
                this.applicationField = value;
            }
        }
    }
    

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    [System.Xml.Serialization.XmlRootAttribute("Response", Namespace="http://quanedex.de/namespace/appmg/ipc/1", IsNullable=false)]
    public class ResponseType {
        
        private object itemField;
        
        private string requestIdField;
        
        [System.Xml.Serialization.XmlElementAttribute("AcceptLegalAgreement", typeof(AcceptLegalAgreementResponseType))]
        [System.Xml.Serialization.XmlElementAttribute("CheckForUpdates", typeof(CheckForUpdatesResponseType))]
        [System.Xml.Serialization.XmlElementAttribute("Error", typeof(ErrorType))]
        [System.Xml.Serialization.XmlElementAttribute("ListApplications", typeof(ListApplicationsResponseType))]
        [System.Xml.Serialization.XmlElementAttribute("ListChannels", typeof(ListChannelsResponseType))]
        [System.Xml.Serialization.XmlElementAttribute("SwitchChannel", typeof(SwitchChannelResponseType))]
        [System.Xml.Serialization.XmlElementAttribute("TaskStatus", typeof(TaskStatusResponseType))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string requestId {
            get {
                return this.requestIdField;
            }
            set {
                this.requestIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class AcceptLegalAgreementResponseType {
    }
    

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class CheckForUpdatesResponseType {
        
        private System.Collections.Generic.List<CheckForUpdatesResponseTargetType> targetField;
        
        private System.Collections.Generic.List<CheckForUpdatesResponseErrorType> errorField;
        
        private System.Collections.Generic.List<Quanedex.ApplicationManagement.Ipc.V1.FlagType> flagField;
        
        private System.Collections.Generic.List<RequiredLegalAgreementType> requiredLegalAgreementField;
        
        [System.Xml.Serialization.XmlElementAttribute("Target")]
        public System.Collections.Generic.List<CheckForUpdatesResponseTargetType> Target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Error")]
        public System.Collections.Generic.List<CheckForUpdatesResponseErrorType> Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Flag")]
        public System.Collections.Generic.List<Quanedex.ApplicationManagement.Ipc.V1.FlagType> Flag {
            get {
                return this.flagField;
            }
            set {
                this.flagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RequiredLegalAgreement")]
        public System.Collections.Generic.List<RequiredLegalAgreementType> RequiredLegalAgreement {
            get {
                return this.requiredLegalAgreementField;
            }
            set {
                this.requiredLegalAgreementField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class CheckForUpdatesResponseTargetType {
        
        private string targetPathField;
        
        private string currentVersionField;
        
        private ApplicationInfoType applicationInfoField;
        
        private System.Collections.Generic.List<UpdateType> updateField;

        private string applicationField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string TargetPath {
            get {
                return this.targetPathField;
            }
            set {
                this.targetPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string CurrentVersion {
            get {
                return this.currentVersionField;
            }
            set {
                this.currentVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ApplicationInfoType ApplicationInfo {
            get {
                return this.applicationInfoField;
            }
            set {
                this.applicationInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Update")]
        public System.Collections.Generic.List<UpdateType> Update {
            get {
                return this.updateField;
            }
            set {
                this.updateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string application {
            get {
                return this.applicationField;
            }
            set {
                this.applicationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class UpdateType {
        
        private string versionField;
        
        private System.Collections.Generic.List<MetadataType> metadataField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Metadata")]
        public System.Collections.Generic.List<MetadataType> Metadata {
            get {
                return this.metadataField;
            }
            set {
                this.metadataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class CheckForUpdatesResponseErrorType {
        
        private string targetPathField;
        
        private string messageField;
        
        private string applicationField;
        
        private string codeField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string TargetPath {
            get {
                return this.targetPathField;
            }
            set {
                this.targetPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string application {
            get {
                return this.applicationField;
            }
            set {
                this.applicationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class RequiredLegalAgreementType : LegalAgreementType {
        
        private string descriptionField;
        
        private string localPathField;
        
        private string mimeTypeField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string localPath {
            get {
                return this.localPathField;
            }
            set {
                this.localPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string mimeType {
            get {
                return this.mimeTypeField;
            }
            set {
                this.mimeTypeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class ErrorType {
        
        private string codeField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class SwitchChannelResponseType {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class TaskStatusResponseType {
        
        private string targetPathField;
        
        private TaskStatusOperationType operationField;
        
        private bool operationFieldSpecified;
        
        private string progressField;
        
        private ulong downloadTotalBytesField;
        
        private bool downloadTotalBytesFieldSpecified;
        
        private ulong downloadCompletedBytesField;
        
        private bool downloadCompletedBytesFieldSpecified;
        
        private ulong downloadBytesPerSecondField;
        
        private bool downloadBytesPerSecondFieldSpecified;
        
        private string descriptionField;
        
        private bool completedField;
        
        private ErrorType errorField;
        
        private System.Collections.Generic.List<Quanedex.ApplicationManagement.Ipc.V1.FlagType> setFlagField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public string TargetPath {
            get {
                return this.targetPathField;
            }
            set {
                this.targetPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Operation")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public TaskStatusOperationType _Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _OperationSpecified {
            get {
                return this.operationFieldSpecified;
            }
            set {
                this.operationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Progress {
            get {
                return this.progressField;
            }
            set {
                this.progressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DownloadTotalBytes")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public ulong _DownloadTotalBytes {
            get {
                return this.downloadTotalBytesField;
            }
            set {
                this.downloadTotalBytesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _DownloadTotalBytesSpecified {
            get {
                return this.downloadTotalBytesFieldSpecified;
            }
            set {
                this.downloadTotalBytesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DownloadCompletedBytes")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public ulong _DownloadCompletedBytes {
            get {
                return this.downloadCompletedBytesField;
            }
            set {
                this.downloadCompletedBytesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _DownloadCompletedBytesSpecified {
            get {
                return this.downloadCompletedBytesFieldSpecified;
            }
            set {
                this.downloadCompletedBytesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DownloadBytesPerSecond")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public ulong _DownloadBytesPerSecond {
            get {
                return this.downloadBytesPerSecondField;
            }
            set {
                this.downloadBytesPerSecondField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _DownloadBytesPerSecondSpecified {
            get {
                return this.downloadBytesPerSecondFieldSpecified;
            }
            set {
                this.downloadBytesPerSecondFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool Completed {
            get {
                return this.completedField;
            }
            set {
                this.completedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ErrorType Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SetFlag")]
        public System.Collections.Generic.List<Quanedex.ApplicationManagement.Ipc.V1.FlagType> SetFlag {
            get {
                return this.setFlagField;
            }
            set {
                this.setFlagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public TaskStatusOperationType? Operation {
            get {
                if ((this.operationFieldSpecified == false)) {
                    return new System.Nullable<TaskStatusOperationType>();
                }
                return this.operationField;
            }
            set {
                if ((value.HasValue == false)) {
                    this.operationFieldSpecified = false;
                }
                else {
                    this.operationFieldSpecified = true;
                    this.operationField = value.Value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong? DownloadTotalBytes {
            get {
                if ((this.downloadTotalBytesFieldSpecified == false)) {
                    return new System.Nullable<ulong>();
                }
                return this.downloadTotalBytesField;
            }
            set {
                if ((value.HasValue == false)) {
                    this.downloadTotalBytesFieldSpecified = false;
                }
                else {
                    this.downloadTotalBytesFieldSpecified = true;
                    this.downloadTotalBytesField = value.Value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong? DownloadCompletedBytes {
            get {
                if ((this.downloadCompletedBytesFieldSpecified == false)) {
                    return new System.Nullable<ulong>();
                }
                return this.downloadCompletedBytesField;
            }
            set {
                if ((value.HasValue == false)) {
                    this.downloadCompletedBytesFieldSpecified = false;
                }
                else {
                    this.downloadCompletedBytesFieldSpecified = true;
                    this.downloadCompletedBytesField = value.Value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong? DownloadBytesPerSecond {
            get {
                if ((this.downloadBytesPerSecondFieldSpecified == false)) {
                    return new System.Nullable<ulong>();
                }
                return this.downloadBytesPerSecondField;
            }
            set {
                if ((value.HasValue == false)) {
                    this.downloadBytesPerSecondFieldSpecified = false;
                }
                else {
                    this.downloadBytesPerSecondFieldSpecified = true;
                    this.downloadBytesPerSecondField = value.Value;
                }
            }
        }
    }
}
