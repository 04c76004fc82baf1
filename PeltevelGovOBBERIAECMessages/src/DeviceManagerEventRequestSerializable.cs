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
    public partial class DeviceManagerEventRequest {
        
        private DeviceManagerEventRequestArrival arrivalField;
        
        private DeviceManagerEventRequestRemoval removalField;
        
        private DeviceManagerEventRequestConnect connectField;
        
        private DeviceManagerEventRequestPing pingField;
        
        private string requestIdField;
        
        /// <remarks/>
        public DeviceManagerEventRequestArrival Arrival {
            get {
                return this.arrivalField;
            }
            set {
                this.arrivalField = value;
            }
        }
        
        /// <remarks/>
        public DeviceManagerEventRequestRemoval Removal {
            get {
                return this.removalField;
            }
            set {
                this.removalField = value;
            }
        }
        
        /// <remarks/>
        public DeviceManagerEventRequestConnect Connect {
            get {
                return this.connectField;
            }
            set {
                this.connectField = value;
            }
        }
        
        /// <remarks/>
        public DeviceManagerEventRequestPing Ping {
            get {
                return this.pingField;
            }
            set {
                this.pingField = value;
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
    public partial class DeviceManagerEventRequestArrival {
        
        private DeviceManagerEventRequestArrivalCapabilities capabilitiesField;
        
        private string vdmNameField;
        
        private string deviceURIField;
        
        private ModalityType modalityField;
        
        private string deviceMakeField;
        
        private string deviceModelField;
        
        private string hardwareRevField;
        
        private string firmwareRevField;
        
        private string serialNumberField;
        
        /// <remarks/>
        public DeviceManagerEventRequestArrivalCapabilities Capabilities {
            get {
                return this.capabilitiesField;
            }
            set {
                this.capabilitiesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vdmName")]
        public string VDMName {
            get {
                return this.vdmNameField;
            }
            set {
                this.vdmNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceURI")]
        public string DeviceURI {
            get {
                return this.deviceURIField;
            }
            set {
                this.deviceURIField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="modality")]
        public ModalityType Modality {
            get {
                return this.modalityField;
            }
            set {
                this.modalityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceMake")]
        public string DeviceMake {
            get {
                return this.deviceMakeField;
            }
            set {
                this.deviceMakeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceModel")]
        public string DeviceModel {
            get {
                return this.deviceModelField;
            }
            set {
                this.deviceModelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="hardwareRev")]
        public string HardwareRev {
            get {
                return this.hardwareRevField;
            }
            set {
                this.hardwareRevField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="firmwareRev")]
        public string FirmwareRev {
            get {
                return this.firmwareRevField;
            }
            set {
                this.firmwareRevField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="serialNumber")]
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestArrivalCapabilities {
        
        private DeviceManagerEventRequestArrivalCapabilitiesVideoFormat[] videoFormatsField;
        
        private DeviceManagerEventRequestArrivalCapabilitiesSampleFormat[] sampleFormatsField;
        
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("VideoFormat", IsNullable=false)]
        public DeviceManagerEventRequestArrivalCapabilitiesVideoFormat[] VideoFormats {
            get {
                return this.videoFormatsField;
            }
            set {
                this.videoFormatsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("SampleFormat", IsNullable=false)]
        public DeviceManagerEventRequestArrivalCapabilitiesSampleFormat[] SampleFormats {
            get {
                return this.sampleFormatsField;
            }
            set {
                this.sampleFormatsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="detection")]
        public bool Detection {
            get {
                return this.detectionField;
            }
            set {
                this.detectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DetectionSpecified {
            get {
                return this.detectionFieldSpecified;
            }
            set {
                this.detectionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="video")]
        public bool Video {
            get {
                return this.videoField;
            }
            set {
                this.videoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VideoSpecified {
            get {
                return this.videoFieldSpecified;
            }
            set {
                this.videoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="autoCapture")]
        public bool AutoCapture {
            get {
                return this.autoCaptureField;
            }
            set {
                this.autoCaptureField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoCaptureSpecified {
            get {
                return this.autoCaptureFieldSpecified;
            }
            set {
                this.autoCaptureFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="disableAutoCapture")]
        public bool DisableAutoCapture {
            get {
                return this.disableAutoCaptureField;
            }
            set {
                this.disableAutoCaptureField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisableAutoCaptureSpecified {
            get {
                return this.disableAutoCaptureFieldSpecified;
            }
            set {
                this.disableAutoCaptureFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="userFeedback")]
        public bool UserFeedback {
            get {
                return this.userFeedbackField;
            }
            set {
                this.userFeedbackField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserFeedbackSpecified {
            get {
                return this.userFeedbackFieldSpecified;
            }
            set {
                this.userFeedbackFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="graphicalFeedback")]
        public bool GraphicalFeedback {
            get {
                return this.graphicalFeedbackField;
            }
            set {
                this.graphicalFeedbackField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestArrivalCapabilitiesVideoFormat {
        
        private DeviceManagerEventRequestArrivalCapabilitiesVideoFormatFrameType frameTypeField;
        
        private int videoFormatIdField;
        
        private ModalityType modalityField;
        
        /// <remarks/>
        public DeviceManagerEventRequestArrivalCapabilitiesVideoFormatFrameType FrameType {
            get {
                return this.frameTypeField;
            }
            set {
                this.frameTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="videoFormatId")]
        public int VideoFormatId {
            get {
                return this.videoFormatIdField;
            }
            set {
                this.videoFormatIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="modality")]
        public ModalityType Modality {
            get {
                return this.modalityField;
            }
            set {
                this.modalityField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestArrivalCapabilitiesVideoFormatFrameType {
        
        private BiometricPositionType biometricPositionField;
        
        private SizeType sizeField;
        
        private string pixelFormatField;
        
        private string pixelResolutionField;
        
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
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="size")]
        public SizeType Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pixelFormat")]
        public string PixelFormat {
            get {
                return this.pixelFormatField;
            }
            set {
                this.pixelFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pixelResolution")]
        public string PixelResolution {
            get {
                return this.pixelResolutionField;
            }
            set {
                this.pixelResolutionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestArrivalCapabilitiesSampleFormat {
        
        private int formatIdField;
        
        private FormatType sampleFormatIdField;
        
        private int viewsField;
        
        private SizeType sizeField;
        
        private string pixelResolutionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="formatId")]
        public int FormatId {
            get {
                return this.formatIdField;
            }
            set {
                this.formatIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="sampleFormatId")]
        public FormatType SampleFormatId {
            get {
                return this.sampleFormatIdField;
            }
            set {
                this.sampleFormatIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="views")]
        public int Views {
            get {
                return this.viewsField;
            }
            set {
                this.viewsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="size")]
        public SizeType Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="pixelResolution")]
        public string PixelResolution {
            get {
                return this.pixelResolutionField;
            }
            set {
                this.pixelResolutionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestRemoval {
        
        private string deviceURIField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceURI")]
        public string DeviceURI {
            get {
                return this.deviceURIField;
            }
            set {
                this.deviceURIField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestConnect {
        
        private DeviceManagerEventRequestConnectVDM vDMField;
        
        private DeviceManagerEventRequestConnectAPP aPPField;
        
        private string apiVersionField;
        
        /// <remarks/>
        public DeviceManagerEventRequestConnectVDM VDM {
            get {
                return this.vDMField;
            }
            set {
                this.vDMField = value;
            }
        }
        
        /// <remarks/>
        public DeviceManagerEventRequestConnectAPP APP {
            get {
                return this.aPPField;
            }
            set {
                this.aPPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="apiVersion")]
        public string APIVersion {
            get {
                return this.apiVersionField;
            }
            set {
                this.apiVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestConnectVDM {
        
        private string vendorField;
        
        private string vdmNameField;
        
        private string vdmVersionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vendor")]
        public string Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vdmName")]
        public string VDMName {
            get {
                return this.vdmNameField;
            }
            set {
                this.vdmNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vdmVersion")]
        public string VDMVersion {
            get {
                return this.vdmVersionField;
            }
            set {
                this.vdmVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestConnectAPP {
        
        private string vendorField;
        
        private string appNameField;
        
        private string appVersionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vendor")]
        public string Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="appName")]
        public string AppName {
            get {
                return this.appNameField;
            }
            set {
                this.appNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="appVersion")]
        public string AppVersion {
            get {
                return this.appVersionField;
            }
            set {
                this.appVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeviceManagerEventRequestPing {
        
        private string vdmNameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vdmName")]
        public string VDMName {
            get {
                return this.vdmNameField;
            }
            set {
                this.vdmNameField = value;
            }
        }
    }
}
