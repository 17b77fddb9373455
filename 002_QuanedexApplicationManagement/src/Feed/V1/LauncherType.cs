namespace Quanedex.ApplicationManagement.Feed.V1 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/1")]
    public partial class LauncherType {
        
        private System.Collections.Generic.List<FileTypeAssociationType> fileTypeAssociationField;

        private string nameField;
        
        private string pathField;
        
        private string programIdField;

        private string argumentsField;
        
        private string companyField;
        
        private string descriptionField;
        
        private string iconPathField;
        
        private int iconIndexField;
        
        private bool iconIndexFieldSpecified;
        
        private string iconImagePathField;
        
        private string appUserModelIdField;

        [System.Xml.Serialization.XmlElementAttribute("FileTypeAssociation")]
        public System.Collections.Generic.List<FileTypeAssociationType> FileTypeAssociation {
            get {
                return this.fileTypeAssociationField;
            }
            set {
                this.fileTypeAssociationField = value;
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
        public string programId {
            get {
                return this.programIdField;
            }
            set {
                this.programIdField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iconPath {
            get {
                return this.iconPathField;
            }
            set {
                this.iconPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("iconIndex")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public int _iconIndex {
            get {
                return this.iconIndexField;
            }
            set {
                this.iconIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public bool _iconIndexSpecified {
            get {
                return this.iconIndexFieldSpecified;
            }
            set {
                this.iconIndexFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iconImagePath {
            get {
                return this.iconImagePathField;
            }
            set {
                this.iconImagePathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string appUserModelId {
            get {
                return this.appUserModelIdField;
            }
            set {
                this.appUserModelIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Nullable<int> iconIndex {
            get {
                if ((this.iconIndexFieldSpecified == false)) {
                    return new System.Nullable<int>();
                }
                else {
                    return new System.Nullable<int>(this.iconIndexField);
                }
            }
            set {
                if ((value.HasValue == false)) {
                    this.iconIndexFieldSpecified = false;
                }
                else {
                    this.iconIndexFieldSpecified = true;
                    this.iconIndexField = value.Value;
                }
            }
        }
    }
}
