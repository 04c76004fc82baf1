namespace Peltevel.Gov.OBBERIA.EC.SocketAgents
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using Delegates;
    using Gov.OBBERIA.EC.Messages;
    using Gov.OBBERIA.EC.Sockets.Common.Readers;
    using Gov.OBBERIA.EC.Utilities;

    /// <summary>
    /// Xml Socket Agent Class
    /// </summary>
    /// <remarks>Client of a device's XML socket server: sends device commands, receives their replies and the device's events</remarks>
    public class XmlSocketAgent : BaseSocketAgent
    {
        #region Events

        /// <summary>
        /// Raised on the reply to an event subscription
        /// </summary>
        public event DeviceCommandResponseHandler OnSubscriptionResponse;

        /// <summary>
        /// Raised on the reply to a start capture
        /// </summary>
        public event DeviceCommandResponseHandler OnStartCaptureResponse;

        /// <summary>
        /// Raised on the reply to a force capture
        /// </summary>
        public event DeviceCommandResponseHandler OnForceCaptureResponse;

        /// <summary>
        /// Raised on the reply to a stop capture
        /// </summary>
        public event DeviceCommandResponseHandler OnStopCaptureResponse;

        /// <summary>
        /// Raised when the device tells that a capture is complete
        /// </summary>
        public event DeviceEventRequestHandler OnCaptureCompleteEventRequest;

        #endregion

        #region Constructors

        /// <summary>
        /// Paramaterized Constructor to Initialize Server Name and Port
        /// </summary>
        public XmlSocketAgent(string serverName, int portNo)
            : base(serverName, portNo)
        {
            this.Reader = new XmlSocketReader();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Types the message received from the device and raises its event
        /// </summary>
        protected override void ProcessMessage(byte[] messageBytes)
        {
            string message = string.Empty;
            try
            {
                message = Encoding.ASCII.GetString(messageBytes);
                MessageType messageType = MessageUtility.GetXmlMessageType(message);
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                "XmlSocketAgent.ProcessMessage(): Received {0} message:{1}", 
                                messageType.ToString(), 
                                Environment.NewLine + message), 
                                TraceEventType.Verbose, 
                                LogType.MessageViewer);
                switch (messageType)
                {
                    case MessageType.EventSubscriptionResponse:
                        if (this.OnSubscriptionResponse != null)
                            this.OnSubscriptionResponse(MessageSerializer.Deserialize<DeviceCommandResponse>(message));
                        break;
                    case MessageType.StartCaptureResponse:
                        if (this.OnStartCaptureResponse != null)
                            this.OnStartCaptureResponse(MessageSerializer.Deserialize<DeviceCommandResponse>(message));
                        break;
                    case MessageType.ForceCaptureResponse:
                        if (this.OnForceCaptureResponse != null)
                            this.OnForceCaptureResponse(MessageSerializer.Deserialize<DeviceCommandResponse>(message));
                        break;
                    case MessageType.StopCaptureResponse:
                        if (this.OnStopCaptureResponse != null)
                            this.OnStopCaptureResponse(MessageSerializer.Deserialize<DeviceCommandResponse>(message));
                        break;
                    case MessageType.CaptureCompleteEventRequest:
                        if (this.OnCaptureCompleteEventRequest != null)
                            this.OnCaptureCompleteEventRequest(MessageSerializer.Deserialize<DeviceEventRequest>(message));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                "XmlSocketAgent.ProcessMessage(): Exception - {0}", 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketMessages);
            }
        }

        #endregion
    }
}
