namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClientCommandResponseArrivalCapabilitiesVideoFormat {
        
        private ClientCommandResponseArrivalCapabilitiesVideoFormatFrameType frameTypeField;
        
        private int videoFormatIdField;
        
        private ModalityType modalityField;

        public ClientCommandResponseArrivalCapabilitiesVideoFormatFrameType FrameType {
            get {
                return this.frameTypeField;
            }
            set {
                this.frameTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="videoFormatId")]
        public int VideoFormatId {
            get {
                return this.videoFormatIdField;
            }
            set {
                this.videoFormatIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="modality")]
        public ModalityType Modality {
            get {
                return this.modalityField;
            }
            set {
                this.modalityField = value;
            }
        }
    }
}
