namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceManagerEventResponse {
        
        private DeviceManagerEventResponseReturn returnField;
        
        private DeviceManagerEventResponseConnectResponse connectResponseField;
        
        private string requestIdField;

        public DeviceManagerEventResponseReturn Return {
            get {
                return this.returnField;
            }
            set {
                this.returnField = value;
            }
        }

        public DeviceManagerEventResponseConnectResponse ConnectResponse {
            get {
                return this.connectResponseField;
            }
            set {
                this.connectResponseField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="requestId")]
        public string RequestId {
            get {
                return this.requestIdField;
            }
            set {
                this.requestIdField = value;
            }
        }
    }
}
