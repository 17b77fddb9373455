namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LegalAgreementType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FileType))]
    public partial class DataBlobType {
        
        private string contentHashField;

        private ulong downloadSizeField;

        private byte[] signatureField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public string ContentHash {
            get {
                return this.contentHashField;
            }
            set {
                this.contentHashField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ulong DownloadSize {
            get {
                return this.downloadSizeField;
            }
            set {
                this.downloadSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
    }
}
