namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    public partial class VersionInfoType {
        
        private System.DateTime releaseDateField;

        private System.Collections.Generic.List<string> compatibleSourceVersionField;

        private RolloutType rolloutField;

        private System.Collections.Generic.List<MetadataType> metadataField;

        private string versionField;

        private string requiredVerctlRevisionField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public System.DateTime ReleaseDate {
            get {
                return this.releaseDateField;
            }
            set {
                this.releaseDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CompatibleSourceVersion")]
        public System.Collections.Generic.List<string> CompatibleSourceVersion {
            get {
                return this.compatibleSourceVersionField;
            }
            set {
                this.compatibleSourceVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RolloutType Rollout {
            get {
                return this.rolloutField;
            }
            set {
                this.rolloutField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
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
    }
}
