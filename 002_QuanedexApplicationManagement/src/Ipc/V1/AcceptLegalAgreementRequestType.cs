using System.Xml.Serialization;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Ipc.V1
{
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.9032.0.


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class AcceptLegalAgreementRequestType {
        private List<LegalAgreementType> legalAgreementField;
        private List<FlagType> flagField;

        [System.Xml.Serialization.XmlElementAttribute("LegalAgreement")]
        public System.Collections.Generic.List<LegalAgreementType> LegalAgreement {
            get {
                return this.legalAgreementField;
            }
            set {
                this.legalAgreementField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Flag")]
        public System.Collections.Generic.List<FlagType> Flag {
            get {
                return this.flagField;
            }
            set {
                this.flagField = value;
            }
        }
    }
}
