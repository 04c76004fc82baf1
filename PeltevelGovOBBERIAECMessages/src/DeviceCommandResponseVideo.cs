namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceCommandResponseVideo {
        
        private string videoURIField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="videoURI")]
        public string VideoURI {
            get {
                return this.videoURIField;
            }
            set {
                this.videoURIField = value;
            }
        }
    }
}
