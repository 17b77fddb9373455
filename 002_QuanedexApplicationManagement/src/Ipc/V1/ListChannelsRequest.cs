using System.Xml.Serialization;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Ipc.V1
{
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.9032.0.


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class ListChannelsRequestType {
        
        private List<ListChannelsRequestTargetType> targetField;
        
        private List<FlagType> flagField;
        
        [System.Xml.Serialization.XmlElementAttribute("Target")]
        public List<ListChannelsRequestTargetType> Target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Flag")]
        public List<FlagType> Flag {
            get {
                return this.flagField;
            }
            set {
                this.flagField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class ListChannelsRequestTargetType {
        
        private List<string> includeMetadataField;
        
        private List<ValueFilterType> metadataFilterField;
        
        private string applicationField;
        
        [System.Xml.Serialization.XmlElementAttribute("IncludeMetadata")]
        public List<string> IncludeMetadata {
            get {
                return this.includeMetadataField;
            }
            set {
                this.includeMetadataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MetadataFilter")]
        public List<ValueFilterType> MetadataFilter {
            get {
                return this.metadataFilterField;
            }
            set {
                this.metadataFilterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string application {
            get {
                return this.applicationField;
            }
            set {
                this.applicationField = value;
            }
        }
    }
}
