namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    public partial class StagedRolloutType {
        
        private string daysField;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="positiveInteger")]
        public string days {
            get {
                return this.daysField;
            }
            set {
                this.daysField = value;
            }
        }
    }
}
