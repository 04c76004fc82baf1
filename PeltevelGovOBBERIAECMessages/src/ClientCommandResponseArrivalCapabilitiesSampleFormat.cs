namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClientCommandResponseArrivalCapabilitiesSampleFormat {
        
        private int formatIdField;
        
        private FormatType sampleFormatIdField;
        
        private int viewsField;
        
        private SizeType sizeField;
        
        private string pixelResolutionField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="formatId")]
        public int FormatId {
            get {
                return this.formatIdField;
            }
            set {
                this.formatIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="sampleFormatId")]
        public FormatType SampleFormatId {
            get {
                return this.sampleFormatIdField;
            }
            set {
                this.sampleFormatIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="views")]
        public int Views {
            get {
                return this.viewsField;
            }
            set {
                this.viewsField = value;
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
