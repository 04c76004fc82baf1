/*
 * Packs camera capture parameters into a PreIrisISO request and passes it to ISO19794.MakeIrisISO.
 * Each method returns that byte record, or null when no image array is supplied.
 */
using Peltevel.Gov.OBBERIA.EC.VendorDeviceManager;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    class PridaVan4G
    {
        public PridaVan4G()
        {
        }

        /// <summary>
        /// ImageL becomes image one (left) and ImageR image two (right). Both eyes share one
        /// rotation and uncertainty, and the device ID fills both ID fields. The int qualities are
        /// cast to byte, so 300 becomes 44.
        /// </summary>
        public byte[] GetIrisISODual(short _DeviceID, byte NumEyes, byte[] ImageL, byte[] ImageR,int Quality1,int Quality2,short Rotation,short UnRot)
        {
            ISO19794 iirImage = new ISO19794();
            PreIrisISO iir_ISO = new PreIrisISO();
            iir_ISO.imageData1 = ImageL;
            iir_ISO.imageData2 = ImageR;
            iir_ISO.CaptureDeviceId = _DeviceID;
            iir_ISO.UniqueDeviceID = _DeviceID;
            iir_ISO.NumEyes = NumEyes;
            iir_ISO.img1Quality = (byte)Quality1;
            iir_ISO.img1Rotation = Rotation;
            iir_ISO.img1RotationUncertainty = UnRot;
            iir_ISO.img2Quality = (byte)Quality2;
            iir_ISO.img2Rotation = Rotation;
            iir_ISO.img2RotationUncertainty = UnRot;
            return iirImage.MakeIrisISO(iir_ISO);

        }

        /// <summary>
        /// WhichEye 1 routes the image to the right-eye slot, matching IrisSubtype.Right. Any other
        /// value, including 0 or 2, routes it to the left slot. Both branches record one eye.
        /// </summary>
        public byte[] GetIrisISO(short _DeviceID, byte NumEyes, byte[] Image, int WhichEye,int ImgQuality,short ImgRotation,short ImgRotUn)
        {
                ISO19794 iirImage=new ISO19794();
               
                PreIrisISO iir_ISO=new PreIrisISO();
                if (WhichEye == 1)
                {
                    iir_ISO.imageData1 = null;
                    iir_ISO.imageData2 = Image;
                    iir_ISO.CaptureDeviceId = _DeviceID;
                    iir_ISO.UniqueDeviceID = _DeviceID;
                    iir_ISO.NumEyes = 1;
                    iir_ISO.img2Quality=(byte)ImgQuality;
                    iir_ISO.img2Rotation=ImgRotation;
                    iir_ISO.img2RotationUncertainty=ImgRotUn;
                }
                else
                {
                    iir_ISO.imageData1 = Image;
                    iir_ISO.imageData2 = null;
                    iir_ISO.CaptureDeviceId = _DeviceID;
                    iir_ISO.UniqueDeviceID = _DeviceID;
                    iir_ISO.NumEyes = 1;
                    iir_ISO.img1Quality = (byte)ImgQuality;
                    iir_ISO.img1Rotation = ImgRotation;
                    iir_ISO.img1RotationUncertainty = ImgRotUn;
                }

                return iirImage.MakeIrisISO(iir_ISO);
        
        }

    } //end of class
} //end of namespace
