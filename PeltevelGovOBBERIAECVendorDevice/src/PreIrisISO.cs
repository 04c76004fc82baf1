/*
 * Holds the results of one iris capture for up to two images: two device identifiers, an eye count
 * and, for each image, its raw bytes, a quality byte, a rotation and a rotation uncertainty. Each
 * property reads or writes its private field directly, with no checks. Callers fill the object
 * after a capture, and readers must watch for the constructor's starting values to tell unset
 * fields apart.
 */
using System;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    ///  This class hold together the capture raw fileds
    ///   part of ISO Iris encoding
    ///   preceeded by captureDeviceTechID and Specificdeviceid details
    public class PreIrisISO
    {
        public short CaptureDeviceId
        {
            get { return captureDeviceId; }
            set { captureDeviceId = value; }
        }

        /// <summary>
        /// Nothing ties this count to which image arrays are set. For example, NumEyes can be 2
        /// while imageData2 is still null.
        /// </summary>
        public byte NumEyes
        {
            get { return numEyes; }
            set { numEyes = value; }
        }

        public int UniqueDeviceID
        {
            get { return uniqueDeviceID; }
            set { uniqueDeviceID = value; }
        }

        /// <summary>
        /// The getter returns the stored array reference itself, so a caller who changes its bytes
        /// also changes this object's image; the same holds for imageData2.
        /// </summary>
        public byte[] imageData1
        {
            get { return imageData1_int; }
            set { imageData1_int = value; }
        }

        public byte img1Quality
        {
            get { return img1Quality_int; }
            set { img1Quality_int = value; }
        }

        public short img1Rotation
        {
            get { return img1Rotation_int; }
            set { img1Rotation_int = value; }
        }

        public short img1RotationUncertainty
        {
            get { return img1RotationUncertainty_int; }
            set { img1RotationUncertainty_int = value; }
        }

        
        public byte[] imageData2
        {
            get { return imageData2_int; }
            set { imageData2_int = value; }
        }

        public byte img2Quality
        {
            get { return img2Quality_int; }
            set { img2Quality_int = value; }
        }

        public short img2Rotation
        {
            get { return img2Rotation_int; }
            set { img2Rotation_int = value; }
        }

        public short img2RotationUncertainty
        {
            get { return img2RotationUncertainty_int; }
            set { img2RotationUncertainty_int = value; }
        }

                 
        /// <summary>
        /// Each field starts at a marker value. Identifiers and rotations get their type's MinValue
        /// (-32768 for short, -2147483648 for int), quality and eye count get 0, and the image
        /// arrays get null. A quality of 0 therefore looks the same whether it was set or never
        /// assigned.
        /// </summary>
        public PreIrisISO()
        {
            CaptureDeviceId = short.MinValue;
            NumEyes = 0;
            UniqueDeviceID = int.MinValue;
            imageData1 = null;
            img1Quality = 0;
            img1Rotation = short.MinValue;
            img1RotationUncertainty = short.MinValue;

            imageData2 = null;
            img2Quality = 0;
            img2Rotation = short.MinValue;
            img2RotationUncertainty = short.MinValue;


        }

        private short captureDeviceId;
        private byte numEyes;
        private Int32 uniqueDeviceID;

        private byte[] imageData1_int;     //Iris image left eye
        private byte img1Quality_int;      //Quality score of above, present only in measurement type 2
        private Int16 img1Rotation_int; //degrees from vertical
        private Int16 img1RotationUncertainty_int;  //degrees

        private byte[] imageData2_int;     //Iris image right eye
        private byte img2Quality_int;      //Quality score of above, present only in measurement type 2
        private Int16 img2Rotation_int; //degrees from vertical
        private Int16 img2RotationUncertainty_int;  //degrees                
    }
}
