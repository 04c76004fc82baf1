namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceManagerEventResponseConnectResponse {
        
        private string apiVersionField;
        
        private string vendorField;
        
        private string dmNameField;
        
        private string dmVersionField;
        
        private int heartBeatField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="apiVersion")]
        public string APIVersion {
            get {
                return this.apiVersionField;
            }
            set {
                this.apiVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vendor")]
        public string Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="dmName")]
        public string DMName {
            get {
                return this.dmNameField;
            }
            set {
                this.dmNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="dmVersion")]
        public string DMVersion {
            get {
                return this.dmVersionField;
            }
            set {
                this.dmVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="heartBeat")]
        public int HeartBeat {
            get {
                return this.heartBeatField;
            }
            set {
                this.heartBeatField = value;
            }
        }
    }
}
