using System.Xml.Serialization;

namespace Quanedex.ApplicationManagement.Ipc.V1
{
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.9032.0.


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    [System.Xml.Serialization.XmlRootAttribute("Request", Namespace="http://quanedex.de/namespace/appmg/ipc/1", IsNullable=false)]
    public class RequestType {
        
        private object itemField;
        
        private RequestOriginType originField;
        
        private string idField;
        
        [System.Xml.Serialization.XmlElementAttribute("AcceptLegalAgreement", typeof(AcceptLegalAgreementRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("Cancel", typeof(CancelRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("CheckForUpdates", typeof(CheckForUpdatesRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("Install", typeof(InstallRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("ListApplications", typeof(ListApplicationsRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("ListChannels", typeof(ListChannelsRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("Repair", typeof(RepairRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("SwitchChannel", typeof(SwitchChannelRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("Uninstall", typeof(UninstallRequestType))]
        [System.Xml.Serialization.XmlElementAttribute("Update", typeof(UpdateRequestType))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public RequestOriginType origin {
            get {
                return this.originField;
            }
            set {
                this.originField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
}
