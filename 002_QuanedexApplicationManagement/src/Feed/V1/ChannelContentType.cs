namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    [System.Xml.Serialization.XmlRootAttribute("Channel", Namespace="http://quanedex.de/namespace/appmg/1", IsNullable=false)]
    public partial class ChannelContentType {
        
        private System.Collections.Generic.List<VersionInfoType> versionField;
        
        private AnyType signatureField;

        [System.Xml.Serialization.XmlElementAttribute("Version")]
        public System.Collections.Generic.List<VersionInfoType> Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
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
    }
}
