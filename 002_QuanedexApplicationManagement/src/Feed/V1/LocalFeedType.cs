namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    [System.Xml.Serialization.XmlRootAttribute("LocalFeed", Namespace="http://quanedex.de/namespace/appmg/1", IsNullable=false)]
    public partial class LocalFeedType {
        
        private System.Collections.Generic.List<FeedType> feedField;
        
        private AnyType signatureField;
        
        [System.Xml.Serialization.XmlElementAttribute("Feed")]
        public System.Collections.Generic.List<FeedType> Feed {
            get {
                return this.feedField;
            }
            set {
                this.feedField = value;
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
