using System.Xml.Serialization;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Ipc.V1
{
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.9032.0.


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class ListApplicationsResponseType {
        private System.Collections.Generic.List<ListApplicationsResponseItemType> applicationField;

        [System.Xml.Serialization.XmlElementAttribute("Application")]
        public System.Collections.Generic.List<ListApplicationsResponseItemType> Application {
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
    public class ListApplicationsResponseItemType {
        
        private string targetPathField;
        
        private ApplicationInfoType applicationInfoField;
        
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
        public ApplicationInfoType ApplicationInfo {
            get {
                return this.applicationInfoField;
            }
            set {
                this.applicationInfoField = value;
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
    public class ApplicationInfoType {
        
        private string productField;
        
        private string rootPathField;
        
        private string iconPathField;
        
        private int iconIndexField;
        
        private bool iconIndexFieldSpecified;
        
        private string iconImagePathField;
        
        private System.Collections.Generic.List<string> ignoredRunningApplicationField;
        
        private System.Collections.Generic.List<MetadataType> metadataField;
        
        private bool isApplicationManagementField;
        
        private bool isApplicationManagementFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Product {
            get {
                return this.productField;
            }
            set {
                this.productField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string RootPath {
            get {
                return this.rootPathField;
            }
            set {
                this.rootPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string IconPath {
            get {
                return this.iconPathField;
            }
            set {
                this.iconPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("IconIndex")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int _IconIndex {
            get {
                return this.iconIndexField;
            }
            set {
                this.iconIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IconIndexSpecified {
            get {
                return this.iconIndexFieldSpecified;
            }
            set {
                this.iconIndexFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string IconImagePath {
            get {
                return this.iconImagePathField;
            }
            set {
                this.iconImagePathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("IgnoredRunningApplication")]
        public System.Collections.Generic.List<string> IgnoredRunningApplication {
            get {
                return this.ignoredRunningApplicationField;
            }
            set {
                this.ignoredRunningApplicationField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute("isApplicationManagement")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _isApplicationManagement {
            get {
                return this.isApplicationManagementField;
            }
            set {
                this.isApplicationManagementField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _isApplicationManagementSpecified {
            get {
                return this.isApplicationManagementFieldSpecified;
            }
            set {
                this.isApplicationManagementFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int? IconIndex {
            get {
                if (this.iconIndexFieldSpecified) {
                    return this.iconIndexField;
                }
                else {
                    return null;
                }
            }
            set {
                if (value.HasValue) {
                    this.iconIndexFieldSpecified = true;
                    this.iconIndexField = value.Value;
                }
                else {
                    this.iconIndexFieldSpecified = false;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? isApplicationManagement {
            get {
                if (this.isApplicationManagementFieldSpecified) {
                    return this.isApplicationManagementField;
                }
                else {
                    return null;
                }
            }
            set {
                if (value.HasValue) {
                    this.isApplicationManagementFieldSpecified = true;
                    this.isApplicationManagementField = value.Value;
                }
                else {
                    this.isApplicationManagementFieldSpecified = false;
                }
            }
        }
    }
}
