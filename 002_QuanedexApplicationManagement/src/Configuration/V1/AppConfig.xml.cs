using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Quanedex.ApplicationManagement.Configuration.V1;

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
[XmlRootAttribute("Application", Namespace="http://quanedex.de/namespace/appmg/cfg/1", IsNullable=false)]
public class ApplicationType {
    
    private string nameField;
    
    private string productField;
    
    private IconType iconField;
    
    private List<string> feedUrlField;
    
    private byte[][] validAuthorityField;
    
    private List<string> ignoredRunningApplicationField;
    
    private List<MetadataType> metadataField;

    [XmlElementAttribute()]
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }

    [XmlElementAttribute()]
    public string Product {
        get {
            return this.productField;
        }
        set {
            this.productField = value;
        }
    }

    [XmlElementAttribute()]
    public IconType Icon {
        get {
            return this.iconField;
        }
        set {
            this.iconField = value;
        }
    }

    [XmlElementAttribute("FeedUrl", DataType="anyURI")]
    public List<string> FeedUrl {
        get {
            return this.feedUrlField;
        }
        set {
            this.feedUrlField = value;
        }
    }

    [XmlElementAttribute("ValidAuthority", DataType="base64Binary")]
    public byte[][] ValidAuthority {
        get {
            return this.validAuthorityField;
        }
        set {
            this.validAuthorityField = value;
        }
    }

    [XmlElementAttribute("IgnoredRunningApplication")]
    public List<string> IgnoredRunningApplication {
        get {
            return this.ignoredRunningApplicationField;
        }
        set {
            this.ignoredRunningApplicationField = value;
        }
    }

    [XmlElementAttribute("Metadata")]
    public List<MetadataType> Metadata {
        get {
            return this.metadataField;
        }
        set {
            this.metadataField = value;
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class IconType {
    
    private string pathField;
    
    private int indexField;
    
    private bool indexFieldSpecified;
    
    private string imagePathField;

    [XmlAttributeAttribute()]
    public string path {
        get {
            return this.pathField;
        }
        set {
            this.pathField = value;
        }
    }

    [XmlAttributeAttribute(AttributeName="index")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public int _index {
        get {
            return this.indexField;
        }
        set {
            this.indexField = value;
        }
    }

    [XmlIgnoreAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public bool _indexSpecified {
        get {
            return this.indexFieldSpecified;
        }
        set {
            this.indexFieldSpecified = value;
        }
    }

    [XmlAttributeAttribute()]
    public string imagePath {
        get {
            return this.imagePathField;
        }
        set {
            this.imagePathField = value;
        }
    }

    [XmlIgnoreAttribute()]
    public int? index {
        get {
            if ((this.indexFieldSpecified == true)) {
                return this.indexField;
            }
            else {
                return default(int?);
            }
        }
        set {
            if ((value.HasValue == true)) {
                this.indexField = value.Value;
                this.indexFieldSpecified = true;
            }
            else {
                this.indexFieldSpecified = false;
            }
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class MetadataType {
    
    private string keyField;
    
    private string valueField;

    [XmlAttributeAttribute()]
    public string key {
        get {
            return this.keyField;
        }
        set {
            this.keyField = value;
        }
    }

    [XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
[XmlRootAttribute("VersionInfo", Namespace="http://quanedex.de/namespace/appmg/cfg/1", IsNullable=false)]
public class VersionInfoType {
    
    private string currentVersionField;
    
    private string currentChannelField;
    
    private string localNameField;
    
    private bool noLauncherField;
    
    private bool noLauncherFieldSpecified;
    
    private List<InstalledFileType> installedFileField;
    
    private List<object> itemsField;
    
    private List<CommandType> beforeUninstallField;

    [XmlElementAttribute()]
    public string CurrentVersion {
        get {
            return this.currentVersionField;
        }
        set {
            this.currentVersionField = value;
        }
    }

    [XmlElementAttribute()]
    public string CurrentChannel {
        get {
            return this.currentChannelField;
        }
        set {
            this.currentChannelField = value;
        }
    }

    [XmlElementAttribute()]
    public string LocalName {
        get {
            return this.localNameField;
        }
        set {
            this.localNameField = value;
        }
    }

    [XmlElementAttribute(ElementName="NoLauncher")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool _NoLauncher {
        get {
            return this.noLauncherField;
        }
        set {
            this.noLauncherField = value;
        }
    }

    [XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool _NoLauncherSpecified {
        get {
            return this.noLauncherFieldSpecified;
        }
        set {
            this.noLauncherFieldSpecified = value;
        }
    }

    [XmlElementAttribute("InstalledFile")]
    public List<InstalledFileType> InstalledFile {
        get {
            return this.installedFileField;
        }
        set {
            this.installedFileField = value;
        }
    }

    [XmlElementAttribute("InstalledAdditionalFile", typeof(InstalledAdditionalFileType))]
    [XmlElementAttribute("InstalledRegistryKey", typeof(InstalledRegistryKeyType))]
    public List<object> Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }

    [XmlElementAttribute("BeforeUninstall")]
    public List<CommandType> BeforeUninstall {
        get {
            return this.beforeUninstallField;
        }
        set {
            this.beforeUninstallField = value;
        }
    }

    [XmlIgnoreAttribute()]
    public bool? NoLauncher {
        get {
            if ((this.noLauncherFieldSpecified == true)) {
                return this.noLauncherField;
            }
            else {
                return default(bool?);
            }
        }
        set {
            if ((value.HasValue == true)) {
                this.noLauncherField = value.Value;
                this.noLauncherFieldSpecified = true;
            }
            else {
                this.noLauncherFieldSpecified = false;
            }
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class InstalledFileType {
    
    private string pathField;
    
    private string hashField;

    [XmlAttributeAttribute()]
    public string path {
        get {
            return this.pathField;
        }
        set {
            this.pathField = value;
        }
    }

    [XmlAttributeAttribute()]
    public string hash {
        get {
            return this.hashField;
        }
        set {
            this.hashField = value;
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class InstalledAdditionalFileType {
    
    private string pathField;

    [XmlAttributeAttribute()]
    public string path {
        get {
            return this.pathField;
        }
        set {
            this.pathField = value;
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class InstalledRegistryKeyType {
    
    private string pathField;

    [XmlAttributeAttribute()]
    public string path {
        get {
            return this.pathField;
        }
        set {
            this.pathField = value;
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class CommandType {
    
    private string pathField;
    
    private string argumentsField;
    
    private bool failSilentlyField;
    
    private bool failSilentlyFieldSpecified;

    [XmlAttributeAttribute()]
    public string path {
        get {
            return this.pathField;
        }
        set {
            this.pathField = value;
        }
    }

    [XmlAttributeAttribute()]
    public string arguments {
        get {
            return this.argumentsField;
        }
        set {
            this.argumentsField = value;
        }
    }

    [XmlAttributeAttribute(AttributeName="failSilently")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool _failSilently {
        get {
            return this.failSilentlyField;
        }
        set {
            this.failSilentlyField = value;
        }
    }

    [XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool _failSilentlySpecified {
        get {
            return this.failSilentlyFieldSpecified;
        }
        set {
            this.failSilentlyFieldSpecified = value;
        }
    }

    [XmlIgnoreAttribute()]
    public bool? failSilently {
        get {
            if ((this.failSilentlyFieldSpecified == true)) {
                return this.failSilentlyField;
            }
            else {
                return default(bool?);
            }
        }
        set {
            if ((value.HasValue == true)) {
                this.failSilentlyField = value.Value;
                this.failSilentlyFieldSpecified = true;
            }
            else {
                this.failSilentlyFieldSpecified = false;
            }
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
[XmlRootAttribute("TargetConfiguration", Namespace="http://quanedex.de/namespace/appmg/cfg/1", IsNullable=false)]
public class TargetConfigurationType {
    
    private List<TargetType> targetField;

    [XmlElementAttribute("Target")]
    public List<TargetType> Target {
        get {
            return this.targetField;
        }
        set {
            this.targetField = value;
        }
    }
}

[GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[DebuggerStepThroughAttribute()]
[XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/cfg/1")]
public class TargetType {
    
    private string pathField;

    [XmlAttributeAttribute()]
    public string path {
        get {
            return this.pathField;
        }
        set {
            this.pathField = value;
        }
    }
}
