namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceCommandResponseState {
        
        private bool detectedField;
        
        private bool userFeedbackField;
        
        private bool graphicalFeedbackField;
        
        private bool captureCompletionField;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="detected")]
        public bool Detected {
            get {
                return this.detectedField;
            }
            set {
                this.detectedField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="userFeedback")]
        public bool UserFeedback {
            get {
                return this.userFeedbackField;
            }
            set {
                this.userFeedbackField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="graphicalFeedback")]
        public bool GraphicalFeedback {
            get {
                return this.graphicalFeedbackField;
            }
            set {
                this.graphicalFeedbackField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="captureCompletion")]
        public bool CaptureCompletion {
            get {
                return this.captureCompletionField;
            }
            set {
                this.captureCompletionField = value;
            }
        }
    }
}
