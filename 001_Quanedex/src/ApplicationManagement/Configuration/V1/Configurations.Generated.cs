namespace Quanedex.ApplicationManagement.Configuration.V1
{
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
    [System.Xml.Serialization.XmlRootAttribute("AcceptedLegalAgreements", Namespace="http://quanedex.de/namespace/appmg/cfg/1", IsNullable=false)]
    public class AcceptedLegalAgreementsType {
        
        private System.Collections.Generic.List<LegalAgreementType> legalAgreementField;
        
        [System.Xml.Serialization.XmlElementAttribute("LegalAgreement")]
        public System.Collections.Generic.List<LegalAgreementType> LegalAgreement {
            get {
                return this.legalAgreementField;
            }
            set {
                this.legalAgreementField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
    public class LegalAgreementType {
        
        private string idField;
        
        private string versionField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
}
