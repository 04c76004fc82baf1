using System.Xml.Serialization;
namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceCommandRequest {
        
        private DeviceCommandRequestEvent[] subscribeField;
        
        private DeviceCommandRequestStartCapture startCaptureField;
        
        private object forceCaptureField;
        
        private object stopCaptureField;
        
        private string requestIdField;

        [System.Xml.Serialization.XmlArrayItemAttribute("Event", IsNullable=false)]
        public DeviceCommandRequestEvent[] Subscribe {
            get {
                return this.subscribeField;
            }
            set {
                this.subscribeField = value;
            }
        }

        public DeviceCommandRequestStartCapture StartCapture {
            get {
                return this.startCaptureField;
            }
            set {
                this.startCaptureField = value;
            }
        }

        public object ForceCapture {
            get {
                return this.forceCaptureField;
            }
            set {
                this.forceCaptureField = value;
            }
        }

        public object StopCapture {
            get {
                return this.stopCaptureField;
            }
            set {
                this.stopCaptureField = value;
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
