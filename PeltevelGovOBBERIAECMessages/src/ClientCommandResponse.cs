namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClientCommandResponse {
        
        private ClientCommandResponseReturn returnField;

        private ClientCommandResponseArrival[] runningDevicesInfoField;

        private string requestIdField;

        public ClientCommandResponseReturn Return {
            get {
                return this.returnField;
            }
            set {
                this.returnField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Arrival", IsNullable=false)]
        public ClientCommandResponseArrival[] RunningDevicesInfo {
            get {
                return this.runningDevicesInfoField;
            }
            set {
                this.runningDevicesInfoField = value;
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
