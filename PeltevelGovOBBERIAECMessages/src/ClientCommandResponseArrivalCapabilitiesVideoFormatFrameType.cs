namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClientCommandResponseArrivalCapabilitiesVideoFormatFrameType {
        
        private BiometricPositionType biometricPositionField;
        
        private SizeType sizeField;
        
        private string pixelFormatField;
        
        private string pixelResolutionField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="biometricPosition")]
        public BiometricPositionType BiometricPosition {
            get {
                return this.biometricPositionField;
            }
            set {
                this.biometricPositionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="size")]
        public SizeType Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pixelFormat")]
        public string PixelFormat {
            get {
                return this.pixelFormatField;
            }
            set {
                this.pixelFormatField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pixelResolution")]
        public string PixelResolution {
            get {
                return this.pixelResolutionField;
            }
            set {
                this.pixelResolutionField = value;
            }
        }
    }
}
