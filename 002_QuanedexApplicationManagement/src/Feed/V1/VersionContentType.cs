namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    [System.Xml.Serialization.XmlRootAttribute("Version", Namespace="http://quanedex.de/namespace/appmg/1", IsNullable=false)]
    public partial class VersionContentType {
        
        private System.Collections.Generic.List<FileType> fileField;

        private System.Collections.Generic.List<CommandType> beforeExecuteField;

        private System.Collections.Generic.List<CommandType> afterExecuteField;

        private System.Collections.Generic.List<CommandType> beforeUninstallField;

        private System.Collections.Generic.List<LauncherType> launcherField;

        private System.Collections.Generic.List<MetadataType> metadataField;

        private AnyType signatureField;

        private string requiredVerctlRevisionField;

        private string versionField;

        [System.Xml.Serialization.XmlElementAttribute("File")]
        public System.Collections.Generic.List<FileType> File {
            get {
                return this.fileField;
            }
            set {
                this.fileField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("BeforeExecute")]
        public System.Collections.Generic.List<CommandType> BeforeExecute {
            get {
                return this.beforeExecuteField;
            }
            set {
                this.beforeExecuteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AfterExecute")]
        public System.Collections.Generic.List<CommandType> AfterExecute {
            get {
                return this.afterExecuteField;
            }
            set {
                this.afterExecuteField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("BeforeUninstall")]
        public System.Collections.Generic.List<CommandType> BeforeUninstall {
            get {
                return this.beforeUninstallField;
            }
            set {
                this.beforeUninstallField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Launcher")]
        public System.Collections.Generic.List<LauncherType> Launcher {
            get {
                return this.launcherField;
            }
            set {
                this.launcherField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public AnyType Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string requiredVerctlRevision {
            get {
                return this.requiredVerctlRevisionField;
            }
            set {
                this.requiredVerctlRevisionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
}
