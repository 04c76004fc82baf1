namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ReturnValueCode {
        /// <remarks/>
        Success,
        
        /// <remarks/>
        Failure,
    }
}
