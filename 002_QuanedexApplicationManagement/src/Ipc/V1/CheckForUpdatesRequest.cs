using System.Xml.Serialization;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Ipc.V1
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class CheckForUpdatesRequestType {
        
        private bool includeUpToDateField;
        
        private bool includeUpToDateFieldSpecified;
        
        private bool includeApplicationInfoField;
        
        private bool includeApplicationInfoFieldSpecified;
        
        private string overrideFeedUrlField;
        
        private List<CheckForUpdatesRequestTargetType> targetField;
        
        private List<FlagType> flagField;
        
        [System.Xml.Serialization.XmlElementAttribute("IncludeUpToDate")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IncludeUpToDate {
            get {
                return this.includeUpToDateField;
            }
            set {
                this.includeUpToDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IncludeUpToDateSpecified {
            get {
                return this.includeUpToDateFieldSpecified;
            }
            set {
                this.includeUpToDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("IncludeApplicationInfo")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IncludeApplicationInfo {
            get {
                return this.includeApplicationInfoField;
            }
            set {
                this.includeApplicationInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IncludeApplicationInfoSpecified {
            get {
                return this.includeApplicationInfoFieldSpecified;
            }
            set {
                this.includeApplicationInfoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string OverrideFeedUrl {
            get {
                return this.overrideFeedUrlField;
            }
            set {
                this.overrideFeedUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Target")]
        public List<CheckForUpdatesRequestTargetType> Target {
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
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? IncludeUpToDate {
            get {
                if ((this.includeUpToDateFieldSpecified == true)) {
                    return this.includeUpToDateField;
                }
                else {
                    return null;
                }
            }
            set {
                if ((value.HasValue == true)) {
                    this.includeUpToDateField = value.Value;
                    this.includeUpToDateFieldSpecified = true;
                }
                else {
                    this.includeUpToDateFieldSpecified = false;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? IncludeApplicationInfo {
            get {
                if ((this.includeApplicationInfoFieldSpecified == true)) {
                    return this.includeApplicationInfoField;
                }
                else {
                    return null;
                }
            }
            set {
                if ((value.HasValue == true)) {
                    this.includeApplicationInfoField = value.Value;
                    this.includeApplicationInfoFieldSpecified = true;
                }
                else {
                    this.includeApplicationInfoFieldSpecified = false;
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class CheckForUpdatesRequestTargetType {
        
        private List<string> includeMetadataField;
        
        private bool includeIntermediariesField;
        
        private bool includeIntermediariesFieldSpecified;
        
        private List<ValueFilterType> metadataFilterField;
        
        private InstallRequestTargetType installField;
        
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
        
        [System.Xml.Serialization.XmlElementAttribute("IncludeIntermediaries")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IncludeIntermediaries {
            get {
                return this.includeIntermediariesField;
            }
            set {
                this.includeIntermediariesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _IncludeIntermediariesSpecified {
            get {
                return this.includeIntermediariesFieldSpecified;
            }
            set {
                this.includeIntermediariesFieldSpecified = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public InstallRequestTargetType Install {
            get {
                return this.installField;
            }
            set {
                this.installField = value;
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
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? IncludeIntermediaries {
            get {
                if ((this.includeIntermediariesFieldSpecified == true)) {
                    return this.includeIntermediariesField;
                }
                else {
                    return null;
                }
            }
            set {
                if ((value.HasValue == true)) {
                    this.includeIntermediariesField = value.Value;
                    this.includeIntermediariesFieldSpecified = true;
                }
                else {
                    this.includeIntermediariesFieldSpecified = false;
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class ValueFilterType {
        
        private string keyField;
        
        private ValueFilterOperatorType operatorField;
        
        private string valueField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ValueFilterOperatorType Operator {
            get {
                return this.operatorField;
            }
            set {
                this.operatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public class InstallRequestTargetType {
        
        private string applicationField;
        
        private string targetPathField;
        
        private string targetVersionField;
        
        private string localNameField;
        
        private List<string> feedUrlField;
        
        private byte[][] validAuthorityField;
        
        private string overrideChannelField;
        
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
        public string TargetPath {
            get {
                return this.targetPathField;
            }
            set {
                this.targetPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string TargetVersion {
            get {
                return this.targetVersionField;
            }
            set {
                this.targetVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string LocalName { 
            get {
                return this.localNameField;
            }
            set {
                this.localNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("FeedUrl", DataType="anyURI")]
        public List<string> FeedUrl {
            get {
                return this.feedUrlField;
            }
            set {
                this.feedUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ValidAuthority", DataType="base64Binary")]
        public byte[][] ValidAuthority {
            get {
                return this.validAuthorityField;
            }
            set {
                this.validAuthorityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string OverrideChannel {
            get {
                return this.overrideChannelField;
            }
            set {
                this.overrideChannelField = value;
            }
        }
    }
}
