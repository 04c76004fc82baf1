using System;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    /// <summary>
    /// Iris record header fields. Every numeric field starts at the maximum of its type to mark it
    /// as not set, so readers must compare against those sentinels before using a value.
    /// </summary>
    public class IrisInfo : ISOInfo
    {
        /// <summary>
        /// ISO: Record Header Length
        /// </summary>
        public Int16 RecordHeaderLength
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Capture Device Id
        /// </summary>
        public Int16 CaptureDeviceId
        {
            get;
            set;
        }

        /// <summary>
        /// Unique Device Id
        /// </summary>
        public string UniqueDeviceId
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: No of Eyes
        /// </summary>
        public Byte NoOfEyes
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Iris Properties
        /// </summary>
        public Int16 IrisProperties
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Expected Iris Diameter
        /// </summary>
        public Int16 ExpectedIrisDiameter
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Image Format
        /// </summary>
        public Int16 ImageFormat
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Width
        /// </summary>
        public Int16 Width
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Height
        /// </summary>
        public Int16 Height
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Bpp Per Color
        /// </summary>
        public Byte BppPerColor
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Image transform
        /// </summary>
        public Byte ImageTranform
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris Sub Type
        /// </summary>
        public Byte RightIrisSubType
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris No Of Images
        /// </summary>
        public Int16 RightIrisNoOfImages
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris Image No
        /// </summary>
        public Int16 RightIrisImageNo
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris Quality
        /// </summary>
        public Byte RightIrisQuality
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris Rotation
        /// </summary>
        public Int16 RightIrisRotation
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris Rotation Uncertainty
        /// </summary>
        public Int16 RightIrisRotationUncertainty
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Right Iris Image Length
        /// </summary>
        public Int32 RightIrisImageLength
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris Sub Type
        /// </summary>
        public Byte LeftIrisSubType
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris No Of Images
        /// </summary>
        public Int16 LeftIrisNoOfImages
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris Image No
        /// </summary>
        public Int16 LeftIrisImageNo
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris Quality
        /// </summary>
        public Byte LeftIrisQuality
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris Rotation
        /// </summary>
        public Int16 LeftIrisRotation
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris Rotation Uncertainty
        /// </summary>
        public Int16 LeftIrisRotationUncertainty
        {
            get;
            set;
        }

        /// <summary>
        /// ISO: Left Iris Image Length
        /// </summary>
        public Int32 LeftIrisImageLength
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public IrisInfo()
        {
            // Sentinels follow each field's type: Int16.MaxValue (32767) for shorts, 255 for
            // bytes, int.MaxValue for lengths. Changing a property's type means changing its
            // sentinel here and in any code that checks for it.
            RecordHeaderLength = Int16.MaxValue;
            CaptureDeviceId = Int16.MaxValue;
            // Empty string, not null, so callers can read the id without a null check.
            UniqueDeviceId = string.Empty;
            // 255 means the eye count is unknown; 0 would look like a valid record with no eyes.
            NoOfEyes = 255;
            IrisProperties = Int16.MaxValue;
            ExpectedIrisDiameter = Int16.MaxValue;
            ImageFormat = Int16.MaxValue;
            // Width and Height both start at 32767, so a size computed before they are set becomes
            // huge, e.g. 32767 * 32767 = 1073676289 pixels.
            Width = Int16.MaxValue;
            Height = Int16.MaxValue;
            BppPerColor = 255;
            ImageTranform = 255;
            RightIrisSubType = 255;
            RightIrisNoOfImages = Int16.MaxValue;
            RightIrisImageNo = Int16.MaxValue;
            RightIrisQuality = 255;
            // Rotation is signed, so 0 and negative values may be real readings; only 32767 marks
            // it unset.
            RightIrisRotation = Int16.MaxValue;
            RightIrisRotationUncertainty = Int16.MaxValue;
            // The image length is an Int32 while the other per-eye counts are Int16, so its
            // sentinel is int.MaxValue, not Int16.MaxValue.
            RightIrisImageLength = int.MaxValue;
            // Left-eye fields mirror the right-eye fields one for one with the same sentinels;
            // keep both blocks in step when adding a field.
            LeftIrisSubType = 255;
            LeftIrisNoOfImages = Int16.MaxValue;
            LeftIrisImageNo = Int16.MaxValue;
            LeftIrisQuality = 255;
            LeftIrisRotation = Int16.MaxValue;
            LeftIrisRotationUncertainty = Int16.MaxValue;
            LeftIrisImageLength = int.MaxValue;
        }
    }
}
