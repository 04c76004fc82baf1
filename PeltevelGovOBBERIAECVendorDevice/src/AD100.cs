using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    #region Prototypes

    /// <summary>
    /// Raised by the native library during capture; the delegate passed in must stay referenced on
    /// the managed side until capture ends, or the collector may free it while native code still
    /// calls it.
    /// </summary>
    public delegate void CaptureImageCallBack(IntPtr pImage, Int32 which);
    /// <summary>
    /// Receives capture status codes from the native library; the same lifetime rule applies as for
    /// the image callback.
    /// </summary>
    public delegate void CaptureStatusCallBack(Int32 status);

    #endregion

    /// <summary>
    /// Thin Platform Invoke wrapper over the scanner's native library plus the constants it
    /// exchanges; it holds no state, so callers own buffers and ordering.
    /// </summary>
    internal class AD100
    {

        #region DLL Imports

        /// <summary>
        /// Image buffers are passed as ref to their first byte, so callers must pin or otherwise
        /// supply arrays large enough for the native side to fill; a short buffer maps to
        /// AD100_ERROR_MEMORY.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "StartCaptureIrisImages")]
        public static extern int StartCaptureIrisImages(
            ref Byte pImage1,
            ref Byte pImage2,
            Int32 NumImages,
            Int32 WhichEye,
            ref Int32 pResult1,
            ref Int32 pQuality1,
            ref Int32 pResult2,
            ref Int32 pQuality2,
            ref Int16 pRotation,
            ref Int16 pRotUncertainty,
            String szLanguage,
            Int32 MinFocus,
            Int32 MaxTime,
            CaptureImageCallBack CBImage,
            CaptureStatusCallBack CBStatus,
            Boolean Restart);

        /// <summary>
        /// Same as StartCaptureIrisImages but takes no callbacks, so progress has to be polled
        /// through GetCaptureStatus.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "StartCaptureIrisImages2")]
        public static extern int StartCaptureIrisImages2(
             ref Byte pImage1,
             ref Byte pImage2,
             Int32 NumImages,
             Int32 WhichEye,
             ref Int32 pResult1,
             ref Int32 pQuality1,
             ref Int32 pResult2,
             ref Int32 pQuality2,
             ref Int16 pRotation,
             ref Int16 pRotUncertainty,
             String szLanguage,
             Int32 MinFocus,
             Int32 MaxTime,
             Boolean Restart);

        /// <summary>
        /// WhichEye is passed by ref, so the native side can write back which eye was captured,
        /// matching the CAPTURED_* values of eEyes.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "CaptureMultipleIrisImages")]
        public static extern int CaptureMultipleIrisImages(ref Byte pImages,
             Int32 NumImages,
             ref Int32 WhichEye,
             String Language,
             Int32 MinFocus,
             Int32 MaxTime);

        /// <summary>
        /// Returns a 64-bit value while most other entry points return 32 bits; the managed
        /// signature has to match the native one exactly or the return is misread.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "ResetAD100")]
        public static extern Int64 ResetAD100();

        /// <summary>
        /// The capture state comes back through the ref argument as an eCaptureStates value; the
        /// return value is separate from it.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "GetCaptureStatus")]
        public static extern Int64 GetCaptureStatus(ref Int32 status);

        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "GetCameraStatus")]
        public static extern Int32 GetCameraStatus();
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "GetPreviewFrame")]
        public static extern Boolean GetPreviewFrame(ref Byte Frame);

        /// <summary>
        /// Takes an eAbortStates value: ABORT_CURRENT stops only the running sequence, ABORT_ALL
        /// stops every capture.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "AbortCapture")]
        public static extern Int32 AbortCapture(Int32 which);

        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "ForceCapture")]
        public static extern Int32 ForceCapture();
        
        /// <summary>
        /// XmlText is written through a ref to the first byte, so the caller must supply a buffer
        /// large enough for the whole text.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "GetCameraData")]
        public static extern Int32 GetCameraData(ref Byte BatchWeek, 
                                               ref Byte BatchYear, 
                                               ref Int32 AD100SerialNumber, 
                                               ref Byte AD100VersionMajor, 
                                               ref Byte AD100VersionMinor, 
                                               ref Byte XmlText);
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "CaptureFaceFile")]
        public static extern Int32 CaptureFaceFile(Byte Format, Byte JpegQuality, Byte ImageSize, String Filename);
        
        /// <summary>
        /// Count is passed by ref, so the native side can report back how many face files it wrote.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "CaptureFaceFileAuto")]
        public static extern Int32 CaptureFaceFileAuto( Byte   Format, 
                                                      Byte   JpegQuality, 
                                                      Byte   ImageSize, 
                                      	              String FileName,
                                                      ref Byte   Count, 
                                                      Int32 Interval, 
                                                      Int32 Timeout,
                                                      Int32 StartDelay, 
                                                      Byte   ShowDialog);
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "WriteLCD")]
        public static extern Int32 WriteLCD(String TopLine, String BottomLine);
        
        /// <summary>
        /// Takes an eIndicators value and an eIndicatorModes value; the timeout only matters for
        /// IND_FLASH and IND_TIMEOUT.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "Indicators")]
        public static extern Int32 Indicators(Byte Indicator, Byte Mode, Byte TimeOut);
        
        /// <summary>
        /// Each argument is an eButtonLEDStates value; LED_UNCHANGED (255) leaves that button's LED
        /// as it is.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "ButtonLeds")]
        public static extern Int32 ButtonLeds(Byte Red, Byte Green, Byte Orange, Byte Blue);
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "EnableButtons")]
        public static extern Int32 EnableButtons(Byte enable);
        
        /// <summary>
        /// ButtonData is a bit set laid out as in eButtonStates, so test it with masks rather than
        /// equality.
        /// </summary>
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "GetButtons")]
        public static extern Int32 GetButtons(ref Byte ButtonData, ref Byte TamperData);
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "PlayAd100Sound")]
        public static extern Int32 PlayAd100Sound(String Language, Byte SoundNo, Byte Volume);
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "PlaySoundFile")]
        public static extern Int32 PlaySoundFile(String Filename, Byte Repeat, Byte Volume);
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "StopSound")]
        public static extern Int32 StopSound();
        
        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "WriteDIB")]
        public static extern Int32 WriteDIB(ref Byte pImage, String filename);

        [DllImportAttribute("IG-AD100-OBBERIA.DLL", EntryPoint = "GetRange")]
        public static extern Int32 GetRange(ref Int32 Status, ref Int32 Range);

        #endregion

        #region Enums

        /// <summary>
        /// Every error has the top bit set, so as Int32 all of them are negative; unchecked lets
        /// 0x80000001 and the others fit into int. A native return below zero therefore means
        /// failure.
        /// </summary>
        public enum eAD100Errors
        {
            AD100_ERROR_NO_CAMERA = unchecked((int)0x80000001),// No camera found - not connected, in use by ITengine etc
            AD100_ERROR_CAMERA_COM_FAIL = unchecked((int)0x80000002),         // Camera Communication Failed
            AD100_ERROR_TIMEOUT_NO_IMAGES = unchecked((int)0x80000003),       // Capture timed out - no acceptable iris or face was found
            AD100_ERROR_ABORTED_NO_IMAGES = unchecked((int)0x80000004),       // Capture was stopped prematurely (for whatever reason) 
            AD100_ERROR_MEMORY = unchecked((int)0x80000005),                  // Buffer passed was invalid or too small
            AD100_ERROR_DLL = unchecked((int)0x80000006),                     // Problem initialising the DLL - Expects same directory as the executable
            AD100_ERROR_NOT_CAPTURING = unchecked((int)0x80000007),           // there's no ongoing capture to abort
            AD100_ERROR_NO_CAPTURE_INTERFACE = unchecked((int)0x80000008),    // Couldn't start the capture thread
            AD100_ERROR_INVALID_PARAMETER = unchecked((int)0x80000009),       // Invalid parameter passed
            AD100_ERROR_DIRECTORY = unchecked((int)0x8000000A),               // Specified directory does not exist
            AD100_ERROR_CAPTURE_ACTIVE = unchecked((int)0x8000000B),          // Already capturing
            AD100_ERROR_CREATE_THREAD = unchecked((int)0x8000000C),           // Failed to create a thread
            AD100_ERROR_ABORT_FAILED = unchecked((int)0x8000000D),            // An Abort was requested once capture has finished
            AD100_ABORT_ACTIVE = unchecked((int)0x8000000E)                   // Abort is currently in progress             
        };

        public enum eAbortStates
        {
            ABORT_CURRENT = 1,              // current capture sequence only
            ABORT_ALL = 2                   // all capturing
        }

        public enum eButtonLEDStates
        {
            LED_OFF = 0,
            LED_ON_LO = 1,
            LED_ON_MED = 2,
            LED_ON_HI = 3,
            LED_FLASH = 4,
            LED_UNCHANGED = 255
        }

        /// <summary>
        /// Each key takes two bits, one for active and one for changed. For example, 0x03 means red
        /// active and changed, and 0xC0 means blue active and changed.
        /// </summary>
        public enum eButtonStates
        {
            RED_KEY_ACTIVE = (1 << 0),          // When the enable bit is set
            RED_KEY_CHANGED = (1 << 1),
            GREEN_KEY_ACTIVE = (1 << 2),        // Only available in UK, not supported for Peltevel.
            GREEN_KEY_CHANGED = (1 << 3),
            ORANGE_KEY_ACTIVE = (1 << 4),       // When the forced key is enabled
            ORANGE_KEY_CHANGED = (1 << 5),
            BLUE_KEY_ACTIVE = (1 << 6),         // As for Red key
            BLUE_KEY_CHANGED = (1 << 7)
        }

        public enum eCaptureStates
        {
            NOT_CAPTURING = 0,
            CAPTURING_ONE_IRIS = 1,
            CAPTURING_FIRST_IRIS = 2,
            CAPTURING_SECOND_IRIS = 3,
            CAPTURE_COMPLETE = 4,
            CAPTURE_ABORTED = 5,
            CAPTURE_TIMED_OUT = 6,
            CAPTURE_AD100_COMM_FAIL = 7,
            CAPTURE_AD100_START_CAP_FAILED = 8
        }

        /// <summary>
        /// EYE_* values select which eye to capture, and CAPTURED_* values report back which eye
        /// was captured. The CAPTURED_ ones are 0x80 plus the matching EYE_ value, so masking with
        /// 0x7F gives the eye.
        /// </summary>
        public enum eEyes
        {
            EYE_LEFT = 0,
            EYE_RIGHT = 1,
            EYE_BOTH = 2,
            CAPTURED_EYE_LEFT = 0x80,
            CAPTURED_EYE_RIGHT = 0x81,
            CAPTURED_NONE = (-1)
        } 

        public enum eFaceImageFile
        {
            FACE_FILE_BMP = 0,
            FACE_FILE_JPG = 1,
            FACE_FILE_JP2 = 2
        }

        /// <summary>
        /// MONO_MASK is a flag to OR with a size value, for example 0x80 | 1 gives 384x512 in mono.
        /// Test it by mask before reading the size.
        /// </summary>
        public enum eFaceImageSizes
        {
            COLOUR_FACE_IMAGE_640x512 = 0,
            COLOUR_FACE_IMAGE_384x512 = 1,
            COLOUR_FACE_IMAGE_240x320 = 2,
            MONO_MASK = 0x80
        }

        public enum eIllumination
        {
            ILLUM_NO_GLASSES = 0,
            ILLUM_GLASSES = 1,
            ILLUM_BEST = 2            
        }

        public enum eIndicatorModes
        {
            IND_OFF = 0,    // Turn the indicator off (timeout ignored)
            IND_ON = 1,     // Turn the indicator on (timeout ignored)
            IND_FLASH = 2,  // Flash the indicator off->on->off->on etc (timeout is half the on and off times)
            IND_TIMEOUT = 3 // Turn the indicator on for a maximum of "timeout" seconds 
        }

        public enum eIndicators
        {
            IND_ALL_OFF = 0,                    // Turn all indicators off (mode and timeout ignored)
            IND_ACCEPT = 1,                     // Ready-to-capture indicator (uses mode and timeout)
            IND_REJECT = 2,                     // Capture has failed (uses mode and timeout)
            IND_MOVE_BACK = 3,                  // User isn't far enough away from the camera (uses mode and timeout)
            IND_MOVE_FORWARD = 4,               // User is too far from the camera (uses mode and timeout)
            IND_MOVE_LEFT = 5,                  // User needs to move to his left (uses mode and timeout)
            IND_MOVE_RIGHT = 6,                 // User needs to move to his right (uses mode and timeout)
            IND_PROCESSING_LEFT_IRIS = 7,       // Left iris is being processed (uses mode and timeout)
            IND_PROCESSING_RIGHT_IRIS = 8,      // Right iris is being processed (uses mode and timeout)
            IND_PROCESSING_FACE = 9,            // Face is being processed (uses mode and timeout)
            IND_YIELD_LEFT_IRIS = 10,           // User can remove left eye (uses mode and timeout)          
            IND_YIELD_RIGHT_IRIS = 11,          // User can remove right eye (uses mode and timeout)
            IND_READY = 12,                     // Camera is ready to process iris images (uses mode and timeout)
            IND_BUSY = 13,                      // Buzzer - camera is busy, please wait...(uses mode and timeout)
            IND_ERROR = 14                      // Buzzer - alert - there is x - where Y is indicated by another user output line (uses mode and timeout)
        }

        /// <summary>
        /// These values are bit flags, with 0 meaning no subject, so a reading can be checked with
        /// masks.
        /// </summary>
        public enum ePSDStatus
        {
            OU_NO_SUBJECT = 0x00,
            OU_NEAR_RANGE = 0x01,
            OU_IN_OPERATING_RANGE = 0x02,
            OU_FAR_RANGE = 0x04
        }

        #endregion
    }
}
