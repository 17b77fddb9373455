using System.Xml.Serialization;

namespace Quanedex.ApplicationManagement.Ipc.V1
{
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.9032.0.


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    [XmlInclude(typeof(RequiredLegalAgreementType))]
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
