namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    [System.Xml.Serialization.XmlRootAttribute("Feed", Namespace="http://quanedex.de/namespace/appmg/1", IsNullable=false)]
    public partial class FeedType {
        
        private string applicationField;

        private string publisherField;

        private System.Collections.Generic.List<ChannelInfoType> channelField;

        private System.Collections.Generic.List<CancelWithUrlType> cancelWithUrlField;

        private System.Collections.Generic.List<LegalAgreementType> legalAgreementField;
        
        private AnyType signatureField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Application {
            get {
                return this.applicationField;
            }
            set {
                this.applicationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Publisher {
            get {
                return this.publisherField;
            }
            set {
                this.publisherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Channel")]
        public System.Collections.Generic.List<ChannelInfoType> Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CancelWithUrl")]
        public System.Collections.Generic.List<CancelWithUrlType> CancelWithUrl {
            get {
                return this.cancelWithUrlField;
            }
            set {
                this.cancelWithUrlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("LegalAgreement")]
        public System.Collections.Generic.List<LegalAgreementType> LegalAgreement {
            get {
                return this.legalAgreementField;
            }
            set {
                this.legalAgreementField = value;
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
