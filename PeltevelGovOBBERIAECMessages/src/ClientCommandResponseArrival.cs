namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClientCommandResponseArrival {
        
        private ClientCommandResponseArrivalCapabilities capabilitiesField;
        
        private string vdmNameField;
        
        private string deviceURIField;
        
        private ModalityType modalityField;
        
        private string deviceMakeField;
        
        private string deviceModelField;
        
        private string hardwareRevField;
        
        private string firmwareRevField;
        
        private string serialNumberField;

        public ClientCommandResponseArrivalCapabilities Capabilities {
            get {
                return this.capabilitiesField;
            }
            set {
                this.capabilitiesField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="vdmName")]
        public string VDMName {
            get {
                return this.vdmNameField;
            }
            set {
                this.vdmNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceURI")]
        public string DeviceURI {
            get {
                return this.deviceURIField;
            }
            set {
                this.deviceURIField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="modality")]
        public ModalityType Modality {
            get {
                return this.modalityField;
            }
            set {
                this.modalityField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceMake")]
        public string DeviceMake {
            get {
                return this.deviceMakeField;
            }
            set {
                this.deviceMakeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="deviceModel")]
        public string DeviceModel {
            get {
                return this.deviceModelField;
            }
            set {
                this.deviceModelField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="hardwareRev")]
        public string HardwareRev {
            get {
                return this.hardwareRevField;
            }
            set {
                this.hardwareRevField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="firmwareRev")]
        public string FirmwareRev {
            get {
                return this.firmwareRevField;
            }
            set {
                this.firmwareRevField = value;
            }
        }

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
}
