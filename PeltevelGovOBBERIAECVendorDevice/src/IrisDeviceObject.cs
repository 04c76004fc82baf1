/*
 * Drives an iris camera through the AD100 calls and exposes it over three socket servers whose
 * ports come from app settings. Initialize starts the XML, video and sample servers in that order,
 * then InitializeDevice checks the license file and reads the camera's serial number. If the
 * license accepts that number, it raises a device-arrival event, and it then starts a background
 * loop that polls every two seconds and raises arrival or removal as the camera status changes.
 * _DeviceArrivalEventFired is the state these paths share. Each StartCapture builds a fresh
 * IrisGrabber: preview images become the current frame, and the first completed capture is stored
 * and announced over the XML socket with a sample URI.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Utilities;
using System.Globalization;
using System.Configuration;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    public class IrisDeviceObject : BaseDeviceObject
    {

        /// <summary>
        /// Replaced on every StartCapture and disposed on Shutdown; while it is null, ForceCapture
        /// and StopCapture do nothing.
        /// </summary>
        private IrisGrabber _IrisGrabber = null;
        private Byte BatchWeek = 0;
        private Byte BatchYear = 0;
        /// <summary>
        /// Checked against the license, sent as SerialNumber in the arrival message and copied to
        /// IrisGrabber.AD100SerialNumber.
        /// </summary>
        private int AD100SerialNumber = 0;
        private Byte AD100VersionMajor = 0;
        private Byte AD100VersionMinor = 0;
        /// <summary>
        /// True from an announced arrival until the next removal; the polling loop tests it so that
        /// each arrival and each removal is raised once per status change.
        /// </summary>
        private bool _DeviceArrivalEventFired = false;
        VDMLicense.classLicense LicenseObj = new VDMLicense.classLicense();


        public IrisDeviceObject()
            : base()
        {
            // Convert.ToInt32 returns 0 for a missing setting and throws FormatException for a
            // non-numeric one, so bad configuration makes construction fail.
            XmlSocketServerPort = Convert.ToInt32(ConfigurationManager.AppSettings["IrisXmlSocketServerPort"], CultureInfo.CurrentCulture);
            VideoSocketServerPort = Convert.ToInt32(ConfigurationManager.AppSettings["IrisVideoSocketServerPort"], CultureInfo.CurrentCulture);
            SampleSocketServerPort = Convert.ToInt32(ConfigurationManager.AppSettings["IrisSampleSocketServerPort"], CultureInfo.CurrentCulture);
            // Example: with IrisXmlSocketServerPort set to 5000, DeviceUri is the local IP address
            // followed by ":5000"; arrival and removal messages carry this value.
            DeviceUri = LocalIPAddress.ToString() + ":" + XmlSocketServerPort;
        }

        private void IrisGrabber_OnCaptureComplete(byte[] image)
        {
            // SendImage sets CaptureComplete, so once one image has been sent, further completions
            // are dropped until that flag is cleared again.
            if (!CaptureComplete)
                SendImage(image);
        }

        private void IrisGrabber_OnPreview(byte[] image)
        {
            // Preview images only replace the current frame; nothing is pushed to clients from
            // here.
            SetCurrentFrame(image);
        }

        private void InitializeDevice()
        {

            //Checking if License has been Validated and Supports Device

            try
            {
                // The license file is looked up in the directory of the executing assembly.
                string sPath = Assembly.GetExecutingAssembly().Location;
                sPath = System.IO.Path.GetDirectoryName(sPath);
                string sLicense = sPath + "\\telriLioVDM.lic";


                // Neither failure code stops initialization; both are only logged, and the
                // serial-number check below decides whether arrival is announced.
                int result = LicenseObj.Init(sLicense);
                if (result == -1) TraceLogger.Log("Invalid Device authentication File Contact Northwind Bio", TraceEventType.Information, LogType.Iris);
                if (result == 1) TraceLogger.Log("Device authentication File not found Contact Northwind Bio", TraceEventType.Information, LogType.Iris);


                // For Licensing

                int CameraStatus = AD100.GetCameraStatus();
                // The code treats status 0 as camera present; for any other status no arrival is
                // raised here, and the polling loop takes over.
                if (CameraStatus == 0)
                {
                    Byte batchWeek = 0;
                    Byte batchYear = 0;
                    int serialNumber = 0;
                    Byte versionMajor = 0;
                    Byte versionMinor = 0;
                    byte[] byteSecurityCode = new byte[512];

                    // Fills the locals through ref parameters; the security code is written into a
                    // 512-byte buffer passed by a reference to its first element.
                    AD100.GetCameraData(ref batchWeek, ref batchYear, ref serialNumber, ref versionMajor, ref versionMinor, ref byteSecurityCode[0]);

                    BatchWeek = batchWeek;
                    BatchYear = batchYear;
                    AD100SerialNumber = serialNumber;
                    AD100VersionMajor = versionMajor;
                    AD100VersionMinor = versionMinor;
                    IrisGrabber.AD100SerialNumber = AD100SerialNumber;


                    AD100.WriteLCD("Northwind Bio", "  Ready!!!");
                    if (LicenseObj.IsValidSerialNumber(AD100SerialNumber))
                    {
                        // Send Device Arrival Event
                        DeviceManagerEventRequest deviceArrival = GetDeviceArrivalRequest();
                        // Set before raising, so the polling loop queued below does not announce
                        // the same camera a second time.
                        _DeviceArrivalEventFired = true;
                        RaiseOnDeviceArrivalEventRequest(deviceArrival);
                    }
                    else
                    {

                        // The arrival flag stays false, so the polling loop re-reads this camera
                        // and logs the message again every two seconds while it stays connected.
                        TraceLogger.Log(string.Format(AD100SerialNumber.ToString() + "-Unauthorised device,please contact Northwind Bio"), TraceEventType.Information, LogType.Iris);

                    }
                }

                // Reached only if nothing above threw; an exception skips it and the catch only
                // logs, so no status polling runs.
                ThreadPool.QueueUserWorkItem(new WaitCallback(CheckDeviceAvailablity));
            }
            catch (Exception ex)
            {
                TraceLogger.Log(string.Format("IrisDeviceObject.InitializeDevice(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), TraceEventType.Error, LogType.Iris);
            }
        }

        /// <summary>
        /// Builds the arrival message from fixed capabilities plus the serial number and firmware
        /// version read from the camera.
        /// </summary>
        private DeviceManagerEventRequest GetDeviceArrivalRequest()
        {
            DeviceManagerEventRequest deviceArrival = new DeviceManagerEventRequest();
            deviceArrival.RequestId = Guid.NewGuid().ToString();

            DeviceManagerEventRequestArrival drArrival = new DeviceManagerEventRequestArrival();
            drArrival.VDMName = VDMManager.VDMName;
            drArrival.DeviceURI = DeviceUri;
            drArrival.Modality = ModalityType.Iris;
            drArrival.SerialNumber = this.AD100SerialNumber.ToString();
            drArrival.DeviceMake = "IrisGuard";
            drArrival.DeviceModel = "AD100";
            drArrival.HardwareRev = "1.0.0.0";
            // Example: version bytes 2 and 5 give "2.5".
            drArrival.FirmwareRev = this.AD100VersionMajor.ToString() + "." + this.AD100VersionMinor.ToString();
            

            drArrival.Capabilities = new DeviceManagerEventRequestArrivalCapabilities();
            drArrival.Capabilities.AutoCapture = true;
            drArrival.Capabilities.Video = true;
            // The *Specified flags make the XML serializer emit the matching optional values;
            // without them those values are left out of the message.
            drArrival.Capabilities.AutoCaptureSpecified = true;
            drArrival.Capabilities.Detection = true;
            drArrival.Capabilities.DetectionSpecified = true;
            drArrival.Capabilities.DisableAutoCaptureSpecified = true;
            drArrival.Capabilities.UserFeedbackSpecified = true;
            drArrival.Capabilities.GraphicalFeedbackSpecified = true;
            drArrival.Capabilities.GraphicalFeedback = false;
            drArrival.Capabilities.UserFeedback = false;
            drArrival.Capabilities.DisableAutoCapture = true;

            // Exactly one video format and one sample format are advertised, both at index 0 and
            // filled in below.
            drArrival.Capabilities.VideoFormats = new DeviceManagerEventRequestArrivalCapabilitiesVideoFormat[1];
            drArrival.Capabilities.SampleFormats = new DeviceManagerEventRequestArrivalCapabilitiesSampleFormat[1];

            DeviceManagerEventRequestArrivalCapabilitiesVideoFormat videoformat = new DeviceManagerEventRequestArrivalCapabilitiesVideoFormat();
            DeviceManagerEventRequestArrivalCapabilitiesSampleFormat sampleformat = new DeviceManagerEventRequestArrivalCapabilitiesSampleFormat();

            sampleformat.FormatId = 1;
            sampleformat.PixelResolution = "500ppi";
            sampleformat.SampleFormatId = FormatType.HTTP_URL;
            sampleformat.Size = SizeType.Small;
            sampleformat.Views = 1;

            videoformat.VideoFormatId = 1;
            videoformat.Modality = ModalityType.Iris;
            videoformat.FrameType = new DeviceManagerEventRequestArrivalCapabilitiesVideoFormatFrameType();
            videoformat.FrameType.BiometricPosition = BiometricPositionType.NOT_SET;
            videoformat.FrameType.PixelFormat = "Gray8";
            videoformat.FrameType.PixelResolution = "500ppi";
            videoformat.FrameType.Size = SizeType.Small;


            drArrival.Capabilities.VideoFormats[0] = videoformat;
            drArrival.Capabilities.SampleFormats[0] = sampleformat;


            deviceArrival.Arrival = drArrival;

            return deviceArrival;
        }

        /// <summary>
        /// Runs on a thread-pool thread with no exit condition, one pass every 2000 ms.
        /// </summary>
        private void CheckDeviceAvailablity(object state)
        {
            while (true)
            {
                int CameraStatus = 0;
                CameraStatus = AD100.GetCameraStatus();
                // Rewritten on every pass, whatever the status.
                AD100.WriteLCD("Northwind Bio", "  Ready!!!");
                // Arrival transition: no camera has been announced yet and one is now present.
                if (!_DeviceArrivalEventFired && CameraStatus == 0)
                {
                    // Clears a capture flag left over from an earlier connection when the camera
                    // reappears.
                    if (CaptureStarted)
                    {
                        CaptureStarted = false;
                    }


                    // For Licensing

                    Byte batchWeek = 0;
                    Byte batchYear = 0;
                    int serialNumber = 0;
                    Byte versionMajor = 0;
                    Byte versionMinor = 0;
                    byte[] byteSecurityCode = new byte[512];

                    AD100.GetCameraData(ref batchWeek, ref batchYear, ref serialNumber, ref versionMajor, ref versionMinor, ref byteSecurityCode[0]);

                    BatchWeek = batchWeek;
                    BatchYear = batchYear;
                    AD100SerialNumber = serialNumber;
                    AD100VersionMajor = versionMajor;
                    AD100VersionMinor = versionMinor;
                    IrisGrabber.AD100SerialNumber = AD100SerialNumber;

                    if (LicenseObj.IsValidSerialNumber(AD100SerialNumber))
                    {

                        DeviceManagerEventRequest deviceArrival = GetDeviceArrivalRequest();
                        RaiseOnDeviceArrivalEventRequest(deviceArrival);
                        _DeviceArrivalEventFired = true;
                    }
                    else
                    {

                        TraceLogger.Log(string.Format(AD100SerialNumber.ToString() + "-Unauthorised device,please contact Northwind Bio"), TraceEventType.Information, LogType.Iris);

                    }
                }

                // Removal transition: an announced camera is now absent. Resetting the flag lets
                // the next status 0 announce it again; an unlicensed camera never sets the flag,
                // so it never gets a removal either.
                if (_DeviceArrivalEventFired && CameraStatus != 0)
                {
                    DeviceManagerEventRequest deviceRemoval = new DeviceManagerEventRequest();
                    deviceRemoval.RequestId = Guid.NewGuid().ToString();
                    deviceRemoval.Removal = new DeviceManagerEventRequestRemoval();
                    deviceRemoval.Removal.DeviceURI = DeviceUri;
                    RaiseOnDeviceRemovalEventRequest(deviceRemoval);
                    _DeviceArrivalEventFired = false;
                }
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Called from the capture-complete callback; the flags set here are what make
        /// IrisGrabber_OnCaptureComplete ignore later images.
        /// </summary>
        private void SendImage(byte[] image)
        {

            CaptureStarted = false;
            CaptureComplete = true;
            SetCurrentFrame(image);
            DeviceEventRequest deviceEvent = new DeviceEventRequest();
            deviceEvent.RequestId = Guid.NewGuid().ToString();
            deviceEvent.CaptureComplete = new DeviceEventRequestCaptureComplete();
            // Points clients at the sample server, the same one GetSample sends through.
            deviceEvent.CaptureComplete.SampleURI = LocalIPAddress.ToString() + ":" + SampleSocketServerPort;
            SocketMessage sMessage = new SocketMessage { IsRequest = true, MessageType = MessageType.CaptureCompleteEventRequest, CorrelationID = deviceEvent.RequestId };
            // The body is the event serialized to XML and encoded as ASCII; the message type and
            // correlation ID travel in the SocketMessage wrapper.
            sMessage.Message = System.Text.Encoding.ASCII.GetBytes(MessageSerializer.Serialize(deviceEvent));
            XmlSocketServer.Send(sMessage);
        }

        private void InitializeIrisGrabber()
        {
            if (_IrisGrabber != null)
            {
                // Unsubscribes before disposing, so callbacks from the old grabber no longer reach
                // this object.
                _IrisGrabber.OnPreview -= IrisGrabber_OnPreview;
                _IrisGrabber.OnCaptureComplete -= IrisGrabber_OnCaptureComplete;
                _IrisGrabber.Dispose();
                _IrisGrabber = null;
            }

            _IrisGrabber = new IrisGrabber(this);

            _IrisGrabber.OnPreview += IrisGrabber_OnPreview;
            _IrisGrabber.OnCaptureComplete += IrisGrabber_OnCaptureComplete;


        }

        public override void Initialize()
        {
            // Reset comes before queueing so WaitOne waits for a signal set after this point; each
            // server is started and waited for before the next one begins.
            XmlThreadNotifyingEvent.Reset();
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartXmlSocket));
            XmlThreadNotifyingEvent.WaitOne();

            VideoThreadNotifyingEvent.Reset();
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartVideoSocket));
            VideoThreadNotifyingEvent.WaitOne();

            SampleThreadNotifyingEvent.Reset();
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartSampleSocket));
            SampleThreadNotifyingEvent.WaitOne();

            // Runs last, so the arrival event, which carries DeviceUri, is raised only after all
            // three servers have been started.
            InitializeDevice();
        }

        public override void Shutdown()
        {
            if (_IrisGrabber != null)
            {
                _IrisGrabber.Dispose();
                _IrisGrabber = null;
            }
            // Raised on every shutdown, even if no arrival was ever announced.
            DeviceManagerEventRequest deviceRemoval = new DeviceManagerEventRequest();
            deviceRemoval.RequestId = Guid.NewGuid().ToString();
            deviceRemoval.Removal = new DeviceManagerEventRequestRemoval();
            deviceRemoval.Removal.DeviceURI = DeviceUri;
            RaiseOnDeviceRemovalEventRequest(deviceRemoval);
        }

        public override void Subscribe(DeviceCommandRequest subscriptionRequest)
        {

        }

        public override void StartCapture(DeviceCommandRequest startCaptureRequest)
        {


            try
            {
                // Every start disposes any previous grabber and creates a new one, then pauses 200
                // ms before starting capture on it.
                CaptureStarted = true;
                InitializeIrisGrabber();
                Thread.Sleep(200);
                if (_IrisGrabber != null)
                {
                    CaptureStarted = true;
                    _IrisGrabber.StartCapture(startCaptureRequest);
                }
            }
            catch (Exception ex)
            {
                TraceLogger.Log(string.Format("IrisDeviceObject.StartCapture(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), TraceEventType.Error, LogType.Iris);
                // Rethrows after logging, so the caller still sees the failure.
                throw;
            }
        }

        public override void ForceCapture(DeviceCommandRequest forceCaptureRequest)
        {
            // Does nothing, without reporting it, unless a grabber exists and its CBStatus and
            // CBImage are both set.
            if (_IrisGrabber != null && _IrisGrabber.CBStatus != null && _IrisGrabber.CBImage != null)
                _IrisGrabber.ForceCapture();
        }

        public override void StopCapture(DeviceCommandRequest stopCaptureRequest)
        {
            try
            {
                if (_IrisGrabber != null && _IrisGrabber.CBStatus != null && _IrisGrabber.CBImage != null)
                {


                    _IrisGrabber.StopCapture();
                }
            }
            catch (Exception ex)
            {
                TraceLogger.Log(string.Format("IrisDeviceObject.StopCapture(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), TraceEventType.Error, LogType.Iris);
                throw;
            }
        }

        public override void GetFrame(BERRequest getFrameRequest)
        {
            // Frames and samples use the same format identifier; only the socket server they are
            // sent through differs.
            SendVideoFrame(getFrameRequest, "ISO_IEC_19794_6_2005", VideoSocketServer);
        }

        public override void GetSample(BERRequest getSampleRequest)
        {
            SendVideoFrame(getSampleRequest, "ISO_IEC_19794_6_2005", SampleSocketServer);
        }
    }
}
