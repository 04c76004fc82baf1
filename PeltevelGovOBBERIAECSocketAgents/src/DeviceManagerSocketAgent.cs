namespace Peltevel.Gov.OBBERIA.EC.SocketAgents
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using Delegates;
    using Gov.OBBERIA.EC.Messages;
    using Gov.OBBERIA.EC.Sockets.Common.Readers;
    using Gov.OBBERIA.EC.Utilities;

    /// <summary>
    /// Device Manager Socket Agent Class
    /// </summary>
    /// <remarks>Client of the device manager socket server, for a VDM or an application</remarks>
    public class DeviceManagerSocketAgent : BaseSocketAgent
    {
        #region Events

        /// <summary>
        /// Raised on the reply to a handshake
        /// </summary>
        public event DeviceManagerEventResponseHandler OnHandshakeEventResponse;

        /// <summary>
        /// Raised on the reply to a ping
        /// </summary>
        public event DeviceManagerEventResponseHandler OnPingEventResponse;

        /// <summary>
        /// Raised on the reply to a device arrival
        /// </summary>
        public event DeviceManagerEventResponseHandler OnDeviceArrivalEventResponse;

        /// <summary>
        /// Raised on the reply to a device removal
        /// </summary>
        public event DeviceManagerEventResponseHandler OnDeviceRemovalEventResponse;

        /// <summary>
        /// Raised on a device arrival that the device manager forwards to an application
        /// </summary>
        public event DeviceManagerEventRequestHandler OnDeviceArrivalEventRequest;

        /// <summary>
        /// Raised on a device removal that the device manager forwards to an application
        /// </summary>
        public event DeviceManagerEventRequestHandler OnDeviceRemovalEventRequest;

        /// <summary>
        /// Raised on the reply to a running devices request
        /// </summary>
        public event DevicesInfoCommandResponseHandler OnRunningDevicesInfoResponse;

        #endregion

        #region Constructors

        /// <summary>
        /// Paramaterized Constructor to Initialize Server Name and Ports
        /// </summary>
        public DeviceManagerSocketAgent(string serverName, List<int> portNumbers)
            : base(serverName, portNumbers)
        {
            this.Reader = new XmlSocketReader();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Types the message received from the device manager and raises its event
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
                                "DeviceManagerSocketAgent.ProcessMessage(): Received {0} message:{1}", 
                                messageType.ToString(), 
                                Environment.NewLine + message), 
                                TraceEventType.Verbose, 
                                LogType.MessageViewer);
                switch (messageType)
                {
                    case MessageType.HandshakeResponse:
                        if (this.OnHandshakeEventResponse != null)
                            this.OnHandshakeEventResponse(MessageSerializer.Deserialize<DeviceManagerEventResponse>(message));
                        break;
                    case MessageType.PingResponse:
                        if (this.OnPingEventResponse != null)
                            this.OnPingEventResponse(MessageSerializer.Deserialize<DeviceManagerEventResponse>(message));
                        break;
                    case MessageType.DeviceArrivalResponse:
                        if (this.OnDeviceArrivalEventResponse != null)
                            this.OnDeviceArrivalEventResponse(MessageSerializer.Deserialize<DeviceManagerEventResponse>(message));
                        break;
                    case MessageType.DeviceRemovalResponse:
                        if (this.OnDeviceRemovalEventResponse != null)
                            this.OnDeviceRemovalEventResponse(MessageSerializer.Deserialize<DeviceManagerEventResponse>(message));
                        break;
                    case MessageType.DeviceArrivalRequest:
                        if (this.OnDeviceArrivalEventRequest != null)
                            this.OnDeviceArrivalEventRequest(MessageSerializer.Deserialize<DeviceManagerEventRequest>(message));
                        break;
                    case MessageType.DeviceRemovalRequest:
                        if (this.OnDeviceRemovalEventRequest != null)
                            this.OnDeviceRemovalEventRequest(MessageSerializer.Deserialize<DeviceManagerEventRequest>(message));
                        break;
                    case MessageType.ClientRunningDevicesInfoResponse:
                        if (this.OnRunningDevicesInfoResponse != null)
                            this.OnRunningDevicesInfoResponse(MessageSerializer.Deserialize<ClientCommandResponse>(message));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                "DeviceManagerSocketAgent.ProcessMessage(): Exception - {0}", 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketMessages);
            }
        }

        #endregion
    }
}
