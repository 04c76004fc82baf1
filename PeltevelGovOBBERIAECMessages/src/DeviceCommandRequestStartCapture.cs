namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceCommandRequestStartCapture {
        
        private DeviceCommandRequestStartCaptureMissingBiometric[] missingBiometricsField;
        
        private BiometricPositionType biometricPositionField;
        
        private bool allowManualCaptureField;
        
        private int videoFormatIdField;
        
        private bool videoFormatIdFieldSpecified;
        
        private int sampleFormatIdField;
        
        private bool sampleFormatIdFieldSpecified;

        [System.Xml.Serialization.XmlArrayItemAttribute("MissingBiometric", IsNullable=false)]
        public DeviceCommandRequestStartCaptureMissingBiometric[] MissingBiometrics {
            get {
                return this.missingBiometricsField;
            }
            set {
                this.missingBiometricsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="biometricPosition")]
        public BiometricPositionType BiometricPosition {
            get {
                return this.biometricPositionField;
            }
            set {
                this.biometricPositionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="allowManualCapture")]
        public bool AllowManualCapture {
            get {
                return this.allowManualCaptureField;
            }
            set {
                this.allowManualCaptureField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="videoFormatId")]
        public int VideoFormatId {
            get {
                return this.videoFormatIdField;
            }
            set {
                this.videoFormatIdField = value;
                this.videoFormatIdFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VideoFormatIdSpecified {
            get {
                return this.videoFormatIdFieldSpecified;
            }
            set {
                this.videoFormatIdFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="sampleFormatId")]
        public int SampleFormatId {
            get {
                return this.sampleFormatIdField;
            }
            set {
                this.sampleFormatIdField = value;
                this.sampleFormatIdFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SampleFormatIdSpecified {
            get {
                return this.sampleFormatIdFieldSpecified;
            }
            set {
                this.sampleFormatIdFieldSpecified = value;
            }
        }
    }
}
