namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClientCommandResponseArrivalCapabilities {
        
        private ClientCommandResponseArrivalCapabilitiesVideoFormat[] videoFormatsField;
        
        private ClientCommandResponseArrivalCapabilitiesSampleFormat[] sampleFormatsField;
        
        private bool detectionField;
        
        private bool detectionFieldSpecified;
        
        private bool videoField;
        
        private bool videoFieldSpecified;
        
        private bool autoCaptureField;
        
        private bool autoCaptureFieldSpecified;
        
        private bool disableAutoCaptureField;
        
        private bool disableAutoCaptureFieldSpecified;
        
        private bool userFeedbackField;
        
        private bool userFeedbackFieldSpecified;
        
        private bool graphicalFeedbackField;
        
        private bool graphicalFeedbackFieldSpecified;

        [System.Xml.Serialization.XmlArrayItemAttribute("VideoFormat", IsNullable=false)]
        public ClientCommandResponseArrivalCapabilitiesVideoFormat[] VideoFormats {
            get {
                return this.videoFormatsField;
            }
            set {
                this.videoFormatsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("SampleFormat", IsNullable=false)]
        public ClientCommandResponseArrivalCapabilitiesSampleFormat[] SampleFormats {
            get {
                return this.sampleFormatsField;
            }
            set {
                this.sampleFormatsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="detection")]
        public bool Detection {
            get {
                return this.detectionField;
            }
            set {
                this.detectionField = value;
                this.detectionFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DetectionSpecified {
            get {
                return this.detectionFieldSpecified;
            }
            set {
                this.detectionFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="video")]
        public bool Video {
            get {
                return this.videoField;
            }
            set {
                this.videoField = value;
                this.videoFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VideoSpecified {
            get {
                return this.videoFieldSpecified;
            }
            set {
                this.videoFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="autoCapture")]
        public bool AutoCapture {
            get {
                return this.autoCaptureField;
            }
            set {
                this.autoCaptureField = value;
                this.autoCaptureFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoCaptureSpecified {
            get {
                return this.autoCaptureFieldSpecified;
            }
            set {
                this.autoCaptureFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="disableAutoCapture")]
        public bool DisableAutoCapture {
            get {
                return this.disableAutoCaptureField;
            }
            set {
                this.disableAutoCaptureField = value;
                this.disableAutoCaptureFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisableAutoCaptureSpecified {
            get {
                return this.disableAutoCaptureFieldSpecified;
            }
            set {
                this.disableAutoCaptureFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="userFeedback")]
        public bool UserFeedback {
            get {
                return this.userFeedbackField;
            }
            set {
                this.userFeedbackField = value;
                this.userFeedbackFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserFeedbackSpecified {
            get {
                return this.userFeedbackFieldSpecified;
            }
            set {
                this.userFeedbackFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="graphicalFeedback")]
        public bool GraphicalFeedback {
            get {
                return this.graphicalFeedbackField;
            }
            set {
                this.graphicalFeedbackField = value;
                this.graphicalFeedbackFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GraphicalFeedbackSpecified {
            get {
                return this.graphicalFeedbackFieldSpecified;
            }
            set {
                this.graphicalFeedbackFieldSpecified = value;
            }
        }
    }
}
