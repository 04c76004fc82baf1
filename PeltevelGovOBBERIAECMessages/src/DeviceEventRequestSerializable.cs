namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DeviceEventRequest {
        
        private DeviceEventRequestCaptureComplete captureCompleteField;
        
        private DeviceEventRequestDetection detectionField;
        
        private DeviceEventRequestMessage[] userFeedbackField;
        
        private string requestIdField;
        
        /// <remarks/>
        public DeviceEventRequestCaptureComplete CaptureComplete {
            get {
                return this.captureCompleteField;
            }
            set {
                this.captureCompleteField = value;
            }
        }
        
        /// <remarks/>
        public DeviceEventRequestDetection Detection {
            get {
                return this.detectionField;
            }
            set {
                this.detectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Message", IsNullable=false)]
        public DeviceEventRequestMessage[] UserFeedback {
            get {
                return this.userFeedbackField;
            }
            set {
                this.userFeedbackField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceEventRequestCaptureComplete {
        
        private string sampleURIField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="sampleURI")]
        public string SampleURI {
            get {
                return this.sampleURIField;
            }
            set {
                this.sampleURIField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceEventRequestDetection {
        
        private bool detectedField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="detected")]
        public bool Detected {
            get {
                return this.detectedField;
            }
            set {
                this.detectedField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceEventRequestMessage {
        
        private BiometricPositionType biometricPositionField;
        
        private bool biometricPositionFieldSpecified;
        
        private ActionType actionField;
        
        private string descriptionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="biometricPosition")]
        public BiometricPositionType BiometricPosition {
            get {
                return this.biometricPositionField;
            }
            set {
                this.biometricPositionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BiometricPositionSpecified {
            get {
                return this.biometricPositionFieldSpecified;
            }
            set {
                this.biometricPositionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="action")]
        public ActionType Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="description")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
}
