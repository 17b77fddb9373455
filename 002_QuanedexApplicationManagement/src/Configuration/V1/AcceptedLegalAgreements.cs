using System.Xml.Serialization;
using System.Collections.Generic;

// Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.9032.0.

namespace Quanedex.ApplicationManagement.Configuration.V1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
    [System.Xml.Serialization.XmlRootAttribute("AcceptedLegalAgreements", Namespace="http://quanedex.de/namespace/appmg/cfg/1", IsNullable=false)]
    public class AcceptedLegalAgreementsType {
        
        private List<LegalAgreementType> legalAgreementField;

        [System.Xml.Serialization.XmlElementAttribute("LegalAgreement")]
        public List<LegalAgreementType> LegalAgreement {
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
