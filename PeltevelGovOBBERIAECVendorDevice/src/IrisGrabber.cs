/*
 * Drives an iris capture through the AD100 device calls and turns its results into ISO iris data
 * raised through two events. StartCapture works out the eye to capture from the request and its
 * missing-biometric list. It then hands static image buffers, result fields and two callbacks to
 * AD100.StartCaptureIrisImages. The image callback sends each frame to OnPreview. The status
 * callback switches to dual mode when tracking begins and builds single or dual ISO data for
 * OnCaptureComplete, where an empty array reports failure.
 */
using System;
using Peltevel.Gov.OBBERIA.EC.Utilities;
using System.Security.Cryptography.X509Certificates;
using Peltevel.Gov.OBBERIA.EC.Messages;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    class IrisGrabber : IDisposable
    {
        public event PreviewEventHandler OnPreview;
        public event CaptureCompleteEventHandler OnCaptureComplete;

        /// <summary>
        /// Becomes true only when tracking starts in a both-eye capture. StartCapture clears it,
        /// and on completion it selects the dual branch and closes the single-eye one.
        /// </summary>
        private static volatile bool DualCapture = false;
        /// <summary>
        /// Holds the AD100 eye option for the current capture. StartCapture sets it from the
        /// request, and the status callback changes it from dual to right once dual tracking
        /// begins.
        /// </summary>
        private static int whichEye = 0;
        /// <summary>
        /// Each buffer is 640 * 480 = 307,200 bytes, the size the image callback copies per frame.
        /// The completion branches read pImage1 and pImage2 after StartCapture has passed them by
        /// reference to their first element.
        /// </summary>
        private static byte[] pImage1 = new byte[640 * 480];
        private static byte[] pImage2 = new byte[640 * 480];
        private static byte[] PreviewFrame = new byte[640 * 480];

        private volatile bool _CaptureComplete = false;

        public static int AD100SerialNumber = 0;

        /// <summary>
        /// Set to 1 by GetRequestBiometricPosition when the request cannot be captured.
        /// StartCapture clears it before that call and checks it afterwards.
        /// </summary>
        private static int InvalidBiometric = 0;

        /// <summary>
        /// Starts as completed, so the first tracking status of a capture counts as the start of
        /// tracking.
        /// </summary>
        private static byte PreviousStatus = (byte)IrisCaptureStatus.STATUS_COMPLETED;

        /// <summary>
        /// Passed by ref to StartCaptureIrisImages. Completion treats a Result of -1 as no usable
        /// image for that eye.
        /// </summary>
        private static int Result1, Result2, Quality1, Quality2;
        private static short Rotation, RotUncert;

        public CaptureImageCallBack CBImage;
        public CaptureStatusCallBack CBStatus;

        private IrisDeviceObject _IrisDeviceObject = null;

        bool forceCapture = false;

        #region Initialize

        public IrisGrabber(IrisDeviceObject irisDO)
        {
            _IrisDeviceObject = irisDO;
            CBImage = null;
            CBStatus = null;
            forceCapture = false;
        }

        #endregion

        #region Iris Device Interfaces

        /// <summary>
        /// Converts one live frame to ISO data for OnPreview, passing quality 0 and -1 for both
        /// rotation values. Any exception, including one from a preview subscriber, is sent as a
        /// failure on OnCaptureComplete and then logged.
        /// </summary>
        public void CaptureImageCallBackMethod(IntPtr image, Int32 which)
        {
            int width = 640;
            int height = 480;
            try
            {
                byte[] pData = new byte[width * height];
                Marshal.Copy(image, pData, 0, width * height);
                int quality = 0;
                PridaVan4G IGaurd = new PridaVan4G();
                byte[] IrisIsoData = IGaurd.GetIrisISO((short)AD100SerialNumber, 1, pData, whichEye, quality, -1, -1);
                if (OnPreview != null)
                {
                    OnPreview(IrisIsoData);
                }
            }
            catch (Exception lException)
            {
                    SendFailureNotification();
                    TraceLogger.Log(string.Format("IrisGrabber.CaptureImageCallBackMethod(): Exception - {0}", lException.Message + Environment.NewLine + lException.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.FileOnly);
            }
        }

        /// <summary>
        /// Reacts to device status codes by comparing each one with the previous code, which is
        /// stored at the end of the try block.
        /// </summary>
        public void CaptureStatusCallBackMethod(Int32 status)
        {
            byte[] pData;
            byte[] IrisIsoData;
            PridaVan4G IGaurd;
            try
            {
                if (status == (byte)IrisCaptureStatus.STATUS_COMPLETED)
                {
                    // This is the single-eye path. It needs a usable Result1, no dual switch, and
                    // a whichEye of one eye.
                    if (Result1 != -1 && whichEye != (int)IrisCaptureOption.IRIS_OPTION_DUAL && !DualCapture)
                    {
                        if (OnCaptureComplete != null)
                        {
                            pData = pImage1;
                            IGaurd = new PridaVan4G();
                            IrisIsoData = IGaurd.GetIrisISO((short)AD100SerialNumber, 1, pData, whichEye, Quality1, Rotation, RotUncert);
                            OnCaptureComplete(IrisIsoData);
                        }

                    }
                    else if (Result2 != -1 && DualCapture)
                    {
                        if (OnCaptureComplete != null)
                        {
                            IGaurd = new PridaVan4G();
                            IrisIsoData = IGaurd.GetIrisISODual((short)AD100SerialNumber, 2, pImage1, pImage2, Quality1, Quality2, 0, 0);
                            OnCaptureComplete(IrisIsoData);
                        }
                    }
                    else if (forceCapture)
                    {
                        // When neither result branch is usable, a completion counts as a failure
                        // only after ForceCapture; otherwise it is ignored.
                        SendFailureNotification();
                    }
                }
                else if (status == (byte)IrisCaptureStatus.STATUS_TRACKING && PreviousStatus != (byte)IrisCaptureStatus.STATUS_TRACKING
                    && whichEye == (int)IrisCaptureOption.IRIS_OPTION_DUAL)
                {
                    // This runs only when tracking begins in a capture of both eyes, not on
                    // repeated tracking statuses. It switches the session to dual mode, so the
                    // completion that follows takes the dual branch if Result2 is not -1.
                    DualCapture = true;
                    // Moving whichEye off the dual option keeps the tracking branch from running
                    // again in this capture. DualCapture, now true, keeps the first completion
                    // branch closed.
                    whichEye = (int)IrisCaptureOption.IRIS_OPTION_RIGHT;
                    _IrisDeviceObject.CaptureStarted = true;
                }
                else if (status == (byte)IrisCaptureStatus.STATUS_FAILURE)
                {
                    // Exceptions from failure subscribers are swallowed here so that the status is
                    // still recorded in PreviousStatus.
                    try
                    {
                        SendFailureNotification();
                    }
                    catch (Exception)
                    {
                    }
                }
                PreviousStatus = (byte)status;
            }
            catch (Exception lException)
            {
                TraceLogger.Log(string.Format("IrisGrabber.CaptureStatusCallBackMethod(): Exception - {0}", lException.Message + Environment.NewLine + lException.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.FileOnly);
                SendFailureNotification();
            }
        }

        public int GetAD100BioPosition(BiometricPositionType bioPosition)
        {
            switch (bioPosition)
            {
                case BiometricPositionType.BP_IRIS_DOUBLE:
                    return (int)IrisCaptureOption.IRIS_OPTION_DUAL;
                case BiometricPositionType.BP_IRIS_LEFT:
                    return (int)IrisCaptureOption.IRIS_OPTION_LEFT;
                case BiometricPositionType.BP_IRIS_RIGHT:
                    return (int)IrisCaptureOption.IRIS_OPTION_RIGHT;
                default:
                    return (int)IrisCaptureOption.IRIS_OPTION_LEFT;
            }
        }

        /// <summary>
        /// An empty array on OnCaptureComplete is the failure signal, distinct from the ISO data
        /// sent on success.
        /// </summary>
        public void SendFailureNotification()
        {
            if (OnCaptureComplete != null)
                OnCaptureComplete(new byte[0]);
        }

        /// <summary>
        /// Returns the eye to capture and, as a side effect, may set InvalidBiometric. Single-eye
        /// requests check only the first missing entry: a left request with left missing is
        /// invalid. For a both-eye request, two or more missing entries are invalid. One missing
        /// left gives right, one missing right gives left, and any other entry leaves the position
        /// as requested.
        /// </summary>
        public static BiometricPositionType GetRequestBiometricPosition(DeviceCommandRequest startCaptureRequest)
        {
            BiometricPositionType Biometric = startCaptureRequest.StartCapture.BiometricPosition;
            DeviceCommandRequestStartCaptureMissingBiometric[] missingBiometrics = startCaptureRequest.StartCapture.MissingBiometrics;

            if (missingBiometrics != null && missingBiometrics.Length > 0)
            {
                if (startCaptureRequest.StartCapture.BiometricPosition == BiometricPositionType.BP_IRIS_LEFT
                    && missingBiometrics[0].BiometricPosition == BiometricPositionType.BP_IRIS_LEFT) InvalidBiometric = 1;
                else if (startCaptureRequest.StartCapture.BiometricPosition == BiometricPositionType.BP_IRIS_RIGHT
                    && missingBiometrics[0].BiometricPosition == BiometricPositionType.BP_IRIS_RIGHT) InvalidBiometric = 1;
                else if (startCaptureRequest.StartCapture.BiometricPosition == BiometricPositionType.BP_IRIS_DOUBLE)
                {
                    if (missingBiometrics.Length > 1) InvalidBiometric = 1;
                    else if (missingBiometrics[0].BiometricPosition == BiometricPositionType.BP_IRIS_LEFT) Biometric = BiometricPositionType.BP_IRIS_RIGHT;
                    else if (missingBiometrics[0].BiometricPosition == BiometricPositionType.BP_IRIS_RIGHT) Biometric = BiometricPositionType.BP_IRIS_LEFT;
                }
            }
            return Biometric;
        }

        /// <summary>
        /// The flag is set before the device call so that the completion it leads to can report a
        /// failure.
        /// </summary>
        public void ForceCapture()
        {
            forceCapture = true;
            AD100.ForceCapture();
        }

        public void StopCapture()
        {
            AD100.AbortCapture((int)AD100.eAbortStates.ABORT_ALL);
        }

        public void ResetCamera()
        {
            AD100.ResetAD100();
        }

        /// <summary>
        /// InvalidBiometric must be cleared before GetRequestBiometricPosition runs, because that
        /// method only ever sets it to 1. An invalid request sends a failure without calling the
        /// device, yet CaptureStarted is still set.
        /// </summary>
        public void StartCapture(DeviceCommandRequest startCaptureRequest)
        {
            _IrisDeviceObject.CaptureStarted = true;
            InvalidBiometric = 0;
            BiometricPositionType Biometric = GetRequestBiometricPosition(startCaptureRequest);
            TraceLogger.Log("IrisGrabber.StartCapture(): Before Start Capture Call - ", System.Diagnostics.TraceEventType.Information, LogType.Debug);

            if (InvalidBiometric == 1)
                SendFailureNotification();
            else
            {
                DualCapture = false;
                whichEye = GetAD100BioPosition(Biometric);

                _IrisDeviceObject.CaptureStarted = true;
                // Storing the callbacks in fields keeps the delegates handed to native code
                // referenced for as long as this object lives.
                CBImage = CaptureImageCallBackMethod;
                CBStatus = CaptureStatusCallBackMethod;
                int rError = -1;


                // The result, quality and rotation fields are passed by ref so that the completion
                // branch can read whatever the device leaves in them.
                rError = AD100.StartCaptureIrisImages(ref pImage1[0], ref pImage2[0],
                                (int)IrisCaptureMode.ICM_OPTIMAL_NO_FLASH, whichEye, ref Result1, ref Quality1, ref Result2, ref Quality2,
                                ref Rotation, ref RotUncert, "RL",
                                75, 50, CBImage, CBStatus, true);
                TraceLogger.Log("IrisGrabber.StartCapture(): After Start Capture Call", System.Diagnostics.TraceEventType.Information, LogType.Debug);

            }
        }
        #endregion


        #region Dispose Pattern

        ~IrisGrabber()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after Dispose(true) keeps the finalizer from calling
            // Dispose(false) afterwards.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        #endregion

    }
}
