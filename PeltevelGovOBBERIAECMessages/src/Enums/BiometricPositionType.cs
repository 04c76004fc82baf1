namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum BiometricPositionType {
        /// <remarks/>
        NOT_SET,
        
        /// <remarks/>
        BP_IRIS_LEFT,
        
        /// <remarks/>
        BP_IRIS_RIGHT,
        
        /// <remarks/>
        BP_IRIS_DOUBLE,
    }
}
