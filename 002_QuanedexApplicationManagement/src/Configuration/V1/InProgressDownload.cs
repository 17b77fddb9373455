namespace Quanedex.ApplicationManagement.Configuration.V1 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
    [System.Xml.Serialization.XmlRootAttribute("InProgressDownload", Namespace="http://quanedex.de/namespace/appmg/cfg/1", IsNullable=false)]
    public class InProgressDownloadType {
        
        private System.Collections.Generic.List<LoadedBlobType> loadedBlobField;

        [System.Xml.Serialization.XmlElementAttribute("LoadedBlob")]
        public System.Collections.Generic.List<LoadedBlobType> LoadedBlob {
            get {
                return this.loadedBlobField;
            }
            set {
                this.loadedBlobField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
    public class LoadedBlobType {
        
        private string hashField;
        
        private byte[] signatureField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string hash {
            get {
                return this.hashField;
            }
            set {
                this.hashField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="base64Binary")]
        public byte[] signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
    }
}
