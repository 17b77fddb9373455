namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    public partial class ChannelInfoType {
        
        private string migrateToChannelField;

        private System.Collections.Generic.List<MetadataType> metadataField;

        private string nameField;
        
        private bool defaultField;
        
        private bool defaultFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string MigrateToChannel {
            get {
                return this.migrateToChannelField;
            }
            set {
                this.migrateToChannelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Metadata")]
        public System.Collections.Generic.List<MetadataType> Metadata {
            get {
                return this.metadataField;
            }
            set {
                this.metadataField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("default")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _default {
            get {
                return this.defaultField;
            }
            set {
                this.defaultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _defaultSpecified {
            get {
                return this.defaultFieldSpecified;
            }
            set {
                this.defaultFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Nullable<bool> @default {
            get {
                if ((this.defaultFieldSpecified == false)) {
                    return new System.Nullable<bool>();
                }
                else {
                    return new System.Nullable<bool>(this.defaultField);
                }
            }
            set {
                if ((value.HasValue == false)) {
                    this.defaultFieldSpecified = false;
                }
                else {
                    this.defaultFieldSpecified = true;
                    this.defaultField = value.Value;
                }
            }
        }
    }
}
