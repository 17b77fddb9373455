namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    public partial class CommandType {
        
        private string pathField;
        
        private string argumentsField;
        
        private bool failSilentlyField;
        
        private bool failSilentlyFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string arguments {
            get {
                return this.argumentsField;
            }
            set {
                this.argumentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("failSilently")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _failSilently {
            get {
                return this.failSilentlyField;
            }
            set {
                this.failSilentlyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _failSilentlySpecified {
            get {
                return this.failSilentlyFieldSpecified;
            }
            set {
                this.failSilentlyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Nullable<bool> failSilently {
            get {
                if ((this.failSilentlyFieldSpecified == false)) {
                    return new System.Nullable<bool>();
                }
                else {
                    return new System.Nullable<bool>(this.failSilentlyField);
                }
            }
            set {
                if ((value.HasValue == false)) {
                    this.failSilentlyFieldSpecified = false;
                }
                else {
                    this.failSilentlyFieldSpecified = true;
                    this.failSilentlyField = value.Value;
                }
            }
        }
    }
}
