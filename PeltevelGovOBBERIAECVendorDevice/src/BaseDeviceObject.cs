/*
 * Runs a biometric capture device behind three socket servers: one for XML control requests, one
 * for video frames and one for samples. Each Start*Socket method builds a server on its configured
 * port, wires its events to private handlers and starts it, and the server's started event signals
 * a ManualResetEvent that other code can wait on. XML handlers check and update the two capture
 * flags, call the matching abstract vendor step, and always send a serialized
 * DeviceCommandResponse carrying the request id as correlation ID. Frame and sample requests go
 * straight to the vendor's GetFrame and GetSample, which can answer through SendVideoFrame with
 * the frame last stored by SetCurrentFrame. ShutdownDevice runs the vendor Shutdown first, then
 * disposes the video, sample and XML servers in that order.
 */
using System;
using System.Net;
using System.Threading;
using System.Configuration;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Utilities;
using Peltevel.Gov.OBBERIA.EC.SocketServer;
using Delegates = Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    /// <summary>
    /// Base for vendor iris drivers: derived classes implement the abstract device steps, and this
    /// class turns XML, video and sample socket requests into calls to them and sends the status
    /// replies. Capture state is held in two flags. CaptureStarted is true from an accepted start
    /// until a force or stop. CaptureComplete is false from an accepted start until a stop. A start
    /// that fails in the vendor part restores both.
    /// </summary>
    public abstract class BaseDeviceObject : IDeviceObject, IDisposable
    {
        /// <summary>
        /// Nothing in this class calls Initialize; only Shutdown of the two lifecycle steps is run
        /// from here, by ShutdownDevice.
        /// </summary>
        public abstract void Initialize();
        /// <summary>
        /// Runs before any socket server is disposed, so the vendor part can still use the servers
        /// while it shuts down.
        /// </summary>
        public abstract void Shutdown();
        /// <summary>
        /// Called for each subscription request; returning normally gives a Success reply, and any
        /// exception gives Failure with UnidentifiedFailure.
        /// </summary>
        public abstract void Subscribe(DeviceCommandRequest subscriptionRequest);
        /// <summary>
        /// Runs only when no capture was started, after CaptureStarted is set true and
        /// CaptureComplete false; throwing puts both flags back and the client gets a Failure
        /// reply.
        /// </summary>
        public abstract void StartCapture(DeviceCommandRequest startCaptureRequest);
        /// <summary>
        /// Runs only while CaptureStarted is true; on return CaptureStarted goes false but
        /// CaptureComplete stays false, so SendVideoFrame still answers GetSampleFrame requests.
        /// </summary>
        public abstract void ForceCapture(DeviceCommandRequest forceCaptureRequest);
        /// <summary>
        /// Runs only while CaptureStarted is true; on return both flags go back to their idle
        /// values, and the current frame is emptied after the reply whatever the outcome.
        /// </summary>
        public abstract void StopCapture(DeviceCommandRequest stopCaptureRequest);
        /// <summary>
        /// Called for every video socket frame request with no flag check and no logging; an
        /// implementation can reply through SendVideoFrame with the video server.
        /// </summary>
        public abstract void GetFrame(BERRequest getFrameRequest);
        /// <summary>
        /// Called for each sample request; after it returns the base class empties the current
        /// frame, but an exception from it skips that step and reaches the sample server.
        /// </summary>
        public abstract void GetSample(BERRequest getSampleRequest);
        
        /// <summary>
        /// Null means no frame has been stored yet, and SendVideoFrame then replies
        /// DeviceNotReadyForCapture; an empty array, set after stop, capture complete or a sample,
        /// is sent as a Success with no data. Volatile so that a write from one socket thread is
        /// seen by reads on the others.
        /// </summary>
        private volatile byte[] _CurrentFrame = null;
        /// <summary>
        /// Cleared when a start is accepted and set after every start reply is sent, accepted or
        /// rejected.
        /// </summary>
        private volatile bool _StartCaptureResponseSent = false;
        /// <summary>
        /// Starts true in the constructor, so GetSampleFrame requests get no reply until a first
        /// start is accepted.
        /// </summary>
        private volatile bool _CaptureComplete = false;
        private volatile bool _CaptureStarted = false;

        /// <summary>
        /// Backing delegates for the two public events; their add and remove accessors are
        /// synchronized on this instance.
        /// </summary>
        private DeviceArrivalEventRequestHandler deviceArrival;
        private DeviceRemovalEventRequestHandler deviceRemoval;

        /// <summary>
        /// Taken from the IPAddress app setting, or loopback when it is absent or blank; its text
        /// forms the host part of the VideoURI sent in start replies.
        /// </summary>
        private IPAddress localAddress;
        private string deviceUri;

        /// <summary>
        /// Each is created unsignalled and set when its server raises its started event; nothing
        /// here resets them, so once set they stay signalled.
        /// </summary>
        private ManualResetEvent xmlSocketNotifyingEvent;
        private ManualResetEvent videoSocketNotifyingEvent;
        private ManualResetEvent sampleSocketNotifyingEvent;

        /// <summary>
        /// All three are 0 after construction and are read when the matching Start*Socket method
        /// builds its server, so a port must be set before that call to take effect.
        /// </summary>
        private int xmlSocketServerPort;
        private int videoSocketServerPort;
        private int sampleSocketServerPort;

        /// <summary>
        /// Null before the matching Start*Socket call and again after the matching Shutdown*Socket
        /// call, which checks for null so a repeated shutdown does nothing.
        /// </summary>
        private XmlSocketServer xmlSocketServer;
        private VideoSocketServer videoSocketServer;
        private SampleSocketServer sampleSocketServer;

        #region Property(ies)
        protected IPAddress LocalIPAddress
        {
            get { return localAddress; }
            set { localAddress = value; }
        }
        public string DeviceUri
        {
            get { return deviceUri; }
            set { deviceUri = value; }
        }
        public bool CaptureStarted
        {
            get { return _CaptureStarted; }
            set { _CaptureStarted = value; }
        }

        protected bool CaptureComplete
        {
            get { return _CaptureComplete; }
            set { _CaptureComplete = value; }
        }
        protected ManualResetEvent XmlThreadNotifyingEvent
        {
            get { return xmlSocketNotifyingEvent; }
            set { xmlSocketNotifyingEvent = value; }
        }
        protected ManualResetEvent VideoThreadNotifyingEvent
        {
            get { return videoSocketNotifyingEvent; }
            set { videoSocketNotifyingEvent = value; }
        }
        protected ManualResetEvent SampleThreadNotifyingEvent
        {
            get { return sampleSocketNotifyingEvent; }
            set { sampleSocketNotifyingEvent = value; }
        } 
        protected int XmlSocketServerPort
        {
            get { return xmlSocketServerPort; }
            set { xmlSocketServerPort = value; }
        }
        protected int VideoSocketServerPort
        {
            get { return videoSocketServerPort; }
            set { videoSocketServerPort = value; }
        }
        protected int SampleSocketServerPort
        {
            get { return sampleSocketServerPort; }
            set { sampleSocketServerPort = value; }
        }
        protected XmlSocketServer XmlSocketServer
        {
            get { return xmlSocketServer; }
            set { xmlSocketServer = value; }
        }
        protected VideoSocketServer VideoSocketServer
        {
            get { return videoSocketServer; }
            set { videoSocketServer = value; }
        }
        protected SampleSocketServer SampleSocketServer
        {
            get { return sampleSocketServer; }
            set { sampleSocketServer = value; }
        }
        #endregion

        /// <summary>
        /// IPAddress.Parse throws FormatException on a malformed setting, so construction fails
        /// instead of falling back to loopback; whitespace alone counts as unset.
        /// </summary>
        public BaseDeviceObject()
        {
            if (ConfigurationManager.AppSettings["IPAddress"] != null && ConfigurationManager.AppSettings["IPAddress"].Trim() != string.Empty)
                LocalIPAddress = IPAddress.Parse(ConfigurationManager.AppSettings["IPAddress"]);
            else
                LocalIPAddress = IPAddress.Loopback;

            // Idle state: no capture running and capture counted as complete, so GetSampleFrame
            // requests are not answered yet.
            CaptureComplete = true;
            CaptureStarted = false;

            XmlSocketServerPort = 0;
            VideoSocketServerPort = 0;
            SampleSocketServerPort = 0;

            // Unsignalled until each server reports that it has started.
            XmlThreadNotifyingEvent = new ManualResetEvent(false);
            VideoThreadNotifyingEvent = new ManualResetEvent(false);
            SampleThreadNotifyingEvent = new ManualResetEvent(false);

        }
        /// <summary>
        /// The 200 ms sleep separates the vendor Shutdown from the socket teardown; the XML server
        /// is disposed last, after the video and sample servers. The notifying events are not
        /// closed here, only in Dispose.
        /// </summary>
        public void ShutdownDevice()
        {
            Shutdown();
            Thread.Sleep(200);
            ShutdownVideoSocket();
            ShutdownSampleSocket();
            ShutdownXmlSocket();
        }
        #region Event-Handler(s)
        /// <summary>
        /// Always sends a reply, even when Subscribe throws; State with Detected false is only
        /// filled in on success, so a failure reply carries no State.
        /// </summary>
        private void XmlSocketServerOnSubscriptionRequest(DeviceCommandRequest subscriptionRequest)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnSubscriptionRequest(): Received subscription request with Request Id:{0}", subscriptionRequest.RequestId), TraceEventType.Information, LogType.Request);
            DeviceCommandResponse response = new DeviceCommandResponse();
            response.RequestId = subscriptionRequest.RequestId;
            response.Return = new DeviceCommandResponseReturn();
            try
            {
                Subscribe(subscriptionRequest);
                response.Return.Value = ReturnValueCode.Success;
                response.Return.FailureReason = FailureReasonCode.NoError;
                response.State = new DeviceCommandResponseState();
                response.State.Detected = false;
            }
            catch
            {
                response.Return.Value = ReturnValueCode.Failure;
                response.Return.FailureReason = FailureReasonCode.UnidentifiedFailure;
            }
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnSubscriptionRequest(): Sending subscription response for Request Id:{0}", subscriptionRequest.RequestId), TraceEventType.Information, LogType.Response);
            // Prepare a response
            SocketMessage message = new SocketMessage()
            {
                IsRequest = false,
                MessageType = MessageType.EventSubscriptionResponse,
                CorrelationID = response.RequestId
            };
            // Encoding.ASCII turns any character outside the ASCII range into '?', so the
            // serialized text must hold ASCII only to arrive unchanged.
            message.Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(response));
            // Respond to the client
            this.XmlSocketServer.Send(message);
        }

        /// <summary>
        /// A second start without a stop or force between them is rejected with
        /// FailedToStartCaptureSequence and leaves the flags and frame untouched.
        /// </summary>
        private void XmlSocketServerOnStartCaptureRequest(DeviceCommandRequest startCaptureRequest)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnStartCaptureRequest(): Received start capture request with Request Id:{0}", startCaptureRequest.RequestId), TraceEventType.Information, LogType.StartCaptureRequest);
            DeviceCommandResponse response = new DeviceCommandResponse();
            response.RequestId = startCaptureRequest.RequestId;
            response.Return = new DeviceCommandResponseReturn();
            // The flags are set before StartCapture runs, so frames served while the vendor start
            // is still working already pass the CaptureComplete check in SendVideoFrame.
            if (CaptureStarted == true)
            {
                response.Return.Value = ReturnValueCode.Failure;
                response.Return.FailureReason = FailureReasonCode.FailedToStartCaptureSequence;
            }
            else
            {
                // Mark capturing as initiated
                this.CaptureStarted = true;
                this.CaptureComplete = false;
                this._StartCaptureResponseSent = false;
                try
                {
                    // Let the vendor part take its steps
                    StartCapture(startCaptureRequest);

                    response.Video = new DeviceCommandResponseVideo();
                    response.Video.VideoURI = LocalIPAddress.ToString() + ":" + VideoSocketServerPort;
                    response.Return.Value = ReturnValueCode.Success;
                    response.Return.FailureReason = FailureReasonCode.NoError;
                }
                catch
                {
                    // No capture runs, so the flags go back to their values without one.
                    this.CaptureStarted = false;
                    this.CaptureComplete = true;
                    response.Return.Value = ReturnValueCode.Failure;
                    response.Return.FailureReason = FailureReasonCode.UnidentifiedFailure;
                }
            }
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnStartCaptureRequest(): Sending start capture response for Request Id:{0}", startCaptureRequest.RequestId), TraceEventType.Information, LogType.StartCaptureResponse);
            // Prepare a response
            SocketMessage message = new SocketMessage()
            {
                IsRequest = false,
                MessageType = MessageType.StartCaptureResponse,
                CorrelationID = response.RequestId
            };
            message.Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(response));
            // Respond to the client
            this.XmlSocketServer.Send(message);
            // Set after the send whether the start was accepted, rejected or failed.
            _StartCaptureResponseSent = true;
        }
        /// <summary>
        /// A successful force leaves CaptureComplete false, so GetSampleFrame stays answered, and
        /// clears CaptureStarted, so a later stop is rejected with DeviceNotReadyForCapture while a
        /// new start is accepted. A failing ForceCapture leaves both flags as they were.
        /// </summary>
        private void XmlSocketServerOnForceCaptureRequest(DeviceCommandRequest forceCaptureRequest)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnForceCaptureRequest(): Received force capture request with Request Id:{0}", forceCaptureRequest.RequestId), TraceEventType.Information, LogType.ForceCaptureRequest);
            DeviceCommandResponse response = new DeviceCommandResponse();
            response.RequestId = forceCaptureRequest.RequestId;
            response.Return = new DeviceCommandResponseReturn();
            // Is device ready for capture
            if (CaptureStarted == false)
            {
                response.Return.Value = ReturnValueCode.Failure;
                response.Return.FailureReason = FailureReasonCode.DeviceNotReadyForCapture;
            }
            else
            {
                try
                {
                    // Let the vendor part take its steps
                    ForceCapture(forceCaptureRequest);
                    CaptureStarted = false;
                    response.Return.Value = ReturnValueCode.Success;
                    response.Return.FailureReason = FailureReasonCode.NoError;
                }
                catch
                {
                    response.Return.Value = ReturnValueCode.Failure;
                    response.Return.FailureReason = FailureReasonCode.UnidentifiedFailure;
                }
            }
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnForceCaptureRequest(): Sending force capture response for Request Id:{0}", forceCaptureRequest.RequestId), TraceEventType.Information, LogType.ForceCaptureResponse);
            // Prepare a response
            SocketMessage message = new SocketMessage()
            {
                IsRequest = false,
                MessageType = MessageType.ForceCaptureResponse,
                CorrelationID = response.RequestId
            };
            message.Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(response));
            // Respond to the client
            this.XmlSocketServer.Send(message);
        }

        /// <summary>
        /// On success both flags return to idle, ending GetSampleFrame replies; after the reply the
        /// current frame is set to an empty array even when the stop was rejected or StopCapture
        /// threw.
        /// </summary>
        private void XmlSocketServerOnStopCaptureRequest(DeviceCommandRequest stopCaptureRequest)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnStopCaptureRequest(): Received stop capture request with Request Id:{0}", stopCaptureRequest.RequestId), TraceEventType.Information, LogType.StopCaptureRequest);
            DeviceCommandResponse response = new DeviceCommandResponse();
            response.RequestId = stopCaptureRequest.RequestId;
            response.Return = new DeviceCommandResponseReturn();
            // Is device ready for capture
            if (CaptureStarted == false)
            {
                response.Return.Value = ReturnValueCode.Failure;
                response.Return.FailureReason = FailureReasonCode.DeviceNotReadyForCapture;
            }
            else
            {
                try
                {
                    // Let the device control take its steps
                    StopCapture(stopCaptureRequest);
                    CaptureStarted = false;
                    CaptureComplete = true;
                    response.Return.Value = ReturnValueCode.Success;
                    response.Return.FailureReason = FailureReasonCode.NoError;
                }
                catch
                {
                    response.Return.Value = ReturnValueCode.Failure;
                    response.Return.FailureReason = FailureReasonCode.UnidentifiedFailure;
                }
            }
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnStopCaptureRequest(): Sending stop capture response for Request Id:{0}", stopCaptureRequest.RequestId), TraceEventType.Information, LogType.StopCaptureResponse);
            // Prepare a response
            SocketMessage message = new SocketMessage()
            {
                IsRequest = false,
                MessageType = MessageType.StopCaptureResponse,
                CorrelationID = response.RequestId
            };
            // Sent before the frame is cleared, so frame requests handled meanwhile can still
            // return the old frame.
            message.Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(response));
            // Respond to the client
            this.XmlSocketServer.Send(message);
            //Since capture completed ...
            SetCurrentFrame(new byte[0]);
        }

        /// <summary>
        /// Only empties the current frame; neither capture flag changes, so a running capture stays
        /// started.
        /// </summary>
        private void XmlSocketServerOnCaptureCompleteResponse(DeviceEventResponse eventResponse)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".XmlSocketServerOnCaptureCompleteResponse(): Received capture complete response with Request Id:{0}", eventResponse.RequestId), TraceEventType.Information, LogType.CaptureCompleteResponse);
            // Let us make sure that clients receive a black frame
            SetCurrentFrame(new byte[0]);
        }
        /// <summary>
        /// The vendor GetFrame decides whether and what to reply.
        /// </summary>
        private void VideoSocketServerOnFrameRequest(BERRequest getFrameRequest)
        {
            // Let the device control take its steps
            GetFrame(getFrameRequest);
        }
        /// <summary>
        /// The frame is cleared only after GetSample returns, so its reply can still carry the
        /// frame being held.
        /// </summary>
        private void SampleSocketServerOnSampleRequest(BERRequest getSampleRequest)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".SampleSocketServerOnSampleRequest(): Received Get Sample request with Request Id:{0}", getSampleRequest.RequestId), TraceEventType.Information, LogType.SampleRequest);
            // Let the device control take its steps
            GetSample(getSampleRequest);

            //Since capture completed ...
            SetCurrentFrame(new byte[0]);
        }
        #endregion

        #region Delegate Event(s)
        /// <summary>
        /// The synchronized accessors lock on this instance, so subscribers added or removed from
        /// several threads do not lose each other.
        /// </summary>
        public event DeviceArrivalEventRequestHandler OnDeviceArrivalEventRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.deviceArrival += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.deviceArrival -= value;
            }
        }
        public event DeviceRemovalEventRequestHandler OnDeviceRemovalEventRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.deviceRemoval += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.deviceRemoval -= value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Invokes the subscribers synchronously on the caller's thread and does nothing when none
        /// are attached.
        /// </summary>
        protected void RaiseOnDeviceArrivalEventRequest(DeviceManagerEventRequest deviceArrival)
        {
            if (this.deviceArrival != null)
                this.deviceArrival(deviceArrival);
        }
        protected void RaiseOnDeviceRemovalEventRequest(DeviceManagerEventRequest deviceRemoval)
        {
            if (this.deviceRemoval != null)
                this.deviceRemoval(deviceRemoval);
        }
        /// <summary>
        /// Stores the array reference itself, so later changes the caller makes to that array show
        /// up in replies.
        /// </summary>
        protected void SetCurrentFrame(byte[] currentFrame)
        {
            _CurrentFrame = currentFrame;
        }
        protected byte[] GetCurrentFrame()
        {
            return _CurrentFrame;
        }
        /// <summary>
        /// Replies only to a GetSampleViewFrame, which is always answered, or to a GetSampleFrame
        /// while CaptureComplete is false; any other request code, or a GetSampleFrame before the
        /// first start or after a stop, gets no reply at all. The caller picks the server the reply
        /// goes out on.
        /// </summary>
        protected void SendVideoFrame(BERRequest request, string formatType, BaseSocketServer socketServer)
        {
            if (request.RequestCode == BERRequestCode.GetSampleViewFrame ||
                (request.RequestCode == BERRequestCode.GetSampleFrame && CaptureComplete == false)
                )
            {
                BERResponse response = new BERResponse();
                response.RequestId = request.RequestId;
                response.MessageType = BERMessageType.Response;
                response.BiometricSample = new BERBiometricSample();
                response.BiometricSample.Data = GetCurrentFrame();
                response.BiometricSample.Format = formatType;
                response.Return = new BERReturn();
                // Only null counts as not ready; an empty array from a stop or sample is sent as a
                // Success carrying zero bytes.
                if (response.BiometricSample.Data == null)
                {
                    response.Return.ReturnValue = ReturnValueCode.Failure;
                    response.Return.FailureReason = FailureReasonCode.DeviceNotReadyForCapture;
                }
                else
                {
                    response.Return.ReturnValue = ReturnValueCode.Success;
                    response.Return.FailureReason = FailureReasonCode.NoError;
                }
                // Prepare a response
                SocketMessage message = new SocketMessage()
                {
                    IsRequest = false,
                    CorrelationID = response.RequestId
                };
                // A GetSampleFrame is answered as GetFrameResponse; the only other code that
                // reaches here, GetSampleViewFrame, is answered and logged as GetSampleResponse.
                if (request.RequestCode == BERRequestCode.GetSampleFrame)
                    message.MessageType = MessageType.GetFrameResponse;
                else
                {
                    message.MessageType = MessageType.GetSampleResponse;
                    TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".SendVideoFrame(): Sending Get Sample response for Request Id:{0}", request.RequestId), TraceEventType.Information, LogType.SampleResponse);
                }
                // The BER response serializes itself into the message bytes, unlike the XML
                // replies, which go through ASCII text.
                message.Message = response.Serialize();
                // Respond to the client
                socketServer.Send(message);
            }
        }
        #endregion

        #region Socket Setup Method(s)
        /// <summary>
        /// The unused state argument gives these methods the shape of a WaitCallback or
        /// ParameterizedThreadStart. All handlers are attached before Start, so no event raised
        /// during or right after startup goes unhandled.
        /// </summary>
        protected void StartXmlSocket(object state)
        {
            // Start the XML Socket Server
            XmlSocketServer = new XmlSocketServer(XmlSocketServerPort);
            XmlSocketServer.OnSocketServerStarted += new Delegates.SocketServerStartedHandler(this.XmlSocketServerOnSocketServerStarted);
            XmlSocketServer.OnSubscriptionRequest += new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnSubscriptionRequest);
            XmlSocketServer.OnStartCaptureRequest += new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnStartCaptureRequest);
            XmlSocketServer.OnForceCaptureRequest += new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnForceCaptureRequest);
            XmlSocketServer.OnStopCaptureRequest += new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnStopCaptureRequest);
            XmlSocketServer.OnCaptureCompleteResponse += new Delegates.DeviceEventResponseHandler(this.XmlSocketServerOnCaptureCompleteResponse);
            XmlSocketServer.Start();
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".StartXmlSocket(): Started XML socket server on port {0}", XmlSocketServerPort), TraceEventType.Information, LogType.ThreadInfo);
        }
        /// <summary>
        /// Builds the video server on VideoSocketServerPort, the same port that start replies
        /// report in the VideoURI.
        /// </summary>
        protected void StartVideoSocket(object state)
        {
            // Start the Video Socket Server
            VideoSocketServer = new VideoSocketServer(VideoSocketServerPort);
            VideoSocketServer.OnSocketServerStarted += new Delegates.SocketServerStartedHandler(this.VideoSocketServerOnSocketServerStarted);
            VideoSocketServer.OnFrameRequest += new Delegates.FrameRequestHandler(this.VideoSocketServerOnFrameRequest);
            VideoSocketServer.Start();
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".StartVideoSocket(): Started video socket server on port {0}", VideoSocketServerPort), TraceEventType.Information, LogType.ThreadInfo);
        }
        /// <summary>
        /// Sample requests reach the vendor GetSample; replies go out through whichever server the
        /// vendor code passes to SendVideoFrame.
        /// </summary>
        protected void StartSampleSocket(object state)
        {
            // Start the Sample Socket Server
            SampleSocketServer = new SampleSocketServer(SampleSocketServerPort);
            SampleSocketServer.OnSocketServerStarted += new Delegates.SocketServerStartedHandler (this.SampleSocketServerOnSocketServerStarted);
            SampleSocketServer.OnSampleRequest += new Delegates.SampleRequestHandler (this.SampleSocketServerOnSampleRequest);
            SampleSocketServer.Start();
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".StartSampleSocket(): Started sample socket server on port {0}", SampleSocketServerPort), TraceEventType.Information, LogType.ThreadInfo);
        }

        /// <summary>
        /// Signals XmlThreadNotifyingEvent, which code that started the server can wait on before
        /// relying on it.
        /// </summary>
        private void XmlSocketServerOnSocketServerStarted()
        {
            XmlThreadNotifyingEvent.Set();
        }
        private void VideoSocketServerOnSocketServerStarted()
        {
            VideoThreadNotifyingEvent.Set();
        }
        private void SampleSocketServerOnSocketServerStarted()
        {
            SampleThreadNotifyingEvent.Set();
        }
        /// <summary>
        /// Removing a new delegate that wraps the same method on this instance detaches the handler
        /// attached in StartXmlSocket. Exceptions while detaching are swallowed so Dispose and the
        /// null assignment still run; an exception from Dispose itself is not caught.
        /// </summary>
        protected void ShutdownXmlSocket()
        {
            if (XmlSocketServer != null)
            {
                // Stop Servers
                try
                {
                    XmlSocketServer.OnSocketServerStarted -= new Delegates.SocketServerStartedHandler(this.XmlSocketServerOnSocketServerStarted);
                    XmlSocketServer.OnSubscriptionRequest -= new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnSubscriptionRequest);
                    XmlSocketServer.OnStartCaptureRequest -= new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnStartCaptureRequest);
                    XmlSocketServer.OnForceCaptureRequest -= new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnForceCaptureRequest);
                    XmlSocketServer.OnStopCaptureRequest -= new Delegates.DeviceCommandRequestHandler(this.XmlSocketServerOnStopCaptureRequest);
                    XmlSocketServer.OnCaptureCompleteResponse -= new Delegates.DeviceEventResponseHandler(this.XmlSocketServerOnCaptureCompleteResponse);
                }
                //To avoid exception, if it any and keep on going
                catch { }
                XmlSocketServer.Dispose();
                XmlSocketServer = null;
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".ShutdownXmlSocket(): Xml socket server has been shutdown"), TraceEventType.Information, LogType.ThreadShutdown);
            }
        }
        /// <summary>
        /// Same steps as ShutdownXmlSocket for the video server and its two handlers.
        /// </summary>
        protected void ShutdownVideoSocket()
        {
            if (VideoSocketServer != null)
            {
                try
                {
                    VideoSocketServer.OnSocketServerStarted -= new Delegates.SocketServerStartedHandler(this.VideoSocketServerOnSocketServerStarted);
                    VideoSocketServer.OnFrameRequest -= new Delegates.FrameRequestHandler(this.VideoSocketServerOnFrameRequest);
                }
                //To avoid exception, if it any and keep on going
                catch { }
                VideoSocketServer.Dispose();
                VideoSocketServer = null;
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".ShutdownVideoSocket(): Video socket server has been shutdown"), TraceEventType.Information, LogType.ThreadShutdown);
            }
        }
        /// <summary>
        /// Same steps as ShutdownXmlSocket for the sample server and its two handlers.
        /// </summary>
        protected void ShutdownSampleSocket()
        {
            if (SampleSocketServer != null)
            {
                try
                {
                    SampleSocketServer.OnSocketServerStarted -= new Delegates.SocketServerStartedHandler(this.SampleSocketServerOnSocketServerStarted);
                    SampleSocketServer.OnSampleRequest -= new Delegates.SampleRequestHandler(this.SampleSocketServerOnSampleRequest);
                }
                //To avoid exception, if it any and keep on going
                catch { }
                SampleSocketServer.Dispose();
                SampleSocketServer = null;
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, this.GetType().Name + ".ShutdownSampleSocket(): Sample socket server has been shutdown"), TraceEventType.Information, LogType.ThreadShutdown);
            }
        }
        #endregion

        #region Clean-Up
        /// <summary>
        /// Releases only the three notifying events; the socket servers are disposed by the
        /// Shutdown*Socket methods, not here.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Each event is closed and then set to null, so a second Dispose finds nothing left to
        /// close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (VideoThreadNotifyingEvent != null)
                {
                    VideoThreadNotifyingEvent.Close();
                    VideoThreadNotifyingEvent = null;
                }
                if (SampleThreadNotifyingEvent != null)
                {
                    SampleThreadNotifyingEvent.Close();
                    SampleThreadNotifyingEvent = null;
                }
                if (XmlThreadNotifyingEvent != null)
                {
                    XmlThreadNotifyingEvent.Close();
                    XmlThreadNotifyingEvent = null;
                }
            }
        }
        /// <summary>
        /// Passes false, so the finalizer releases nothing.
        /// </summary>
        ~BaseDeviceObject()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
