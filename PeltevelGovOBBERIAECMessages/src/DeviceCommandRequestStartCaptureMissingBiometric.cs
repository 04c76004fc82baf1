namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceCommandRequestStartCaptureMissingBiometric {
        
        private BiometricPositionType biometricPositionField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="biometricPosition")]
        public BiometricPositionType BiometricPosition {
            get {
                return this.biometricPositionField;
            }
            set {
                this.biometricPositionField = value;
            }
        }
    }
}
