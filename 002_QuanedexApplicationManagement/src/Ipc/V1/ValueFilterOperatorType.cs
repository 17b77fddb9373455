namespace Quanedex.ApplicationManagement.Ipc.V1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://quanedex.de/namespace/appmg/ipc/1")]
    public enum ValueFilterOperatorType {
        
        /// <remarks/>
        Equal,
        
        /// <remarks/>
        NotEqual,
        
        /// <remarks/>
        GreaterThan,
        
        /// <remarks/>
        GreaterThanOrEqual,
        
        /// <remarks/>
        LessThan,
        
        /// <remarks/>
        LessThanOrEqual,
        
        /// <remarks/>
        Contains,
    }
}
