namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    public partial class RolloutType {
        
        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute("ManualRollout", typeof(ManualRolloutType))]
        [System.Xml.Serialization.XmlElementAttribute("StagedRollout", typeof(StagedRolloutType))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
