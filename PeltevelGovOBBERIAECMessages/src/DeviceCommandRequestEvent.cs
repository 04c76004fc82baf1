namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceCommandRequestEvent {
        
        private EventCategoryType eventCategoryField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="eventCategory")]
        public EventCategoryType EventCategory {
            get {
                return this.eventCategoryField;
            }
            set {
                this.eventCategoryField = value;
            }
        }
    }
}
