/*
 * Takes complete XML messages, decodes their bytes as ASCII text, reads the message type and
 * deserializes the text into the matching request class, then raises the matching event with the
 * SocketState of the sending connection. A handshake also records the socket in
 * WorkerSocketCollection, under the VDM name with flag true or else under the application name
 * with flag false, and this happens before OnHandshakeEventRequest fires. SendToAllClients goes
 * the other way, pushing one message to each connected socket the collection returns. Failures
 * while processing a message are logged rather than rethrown.
 */
#region Reference NameSpaces
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates;
using Peltevel.Gov.OBBERIA.EC.Utilities;

#endregion Reference NameSpaces

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    /// <summary>
    /// Implimentation of DeviceManagerSocketServer
    /// </summary>
    public sealed  class DeviceManagerSocketServer : BaseSocketServer
    {
        /****************************Event Declarations*************************/
        public event RunningDevicesRequestHandler OnRunningDevicesRequest;
        public event DeviceManagerEventRequestHandler OnDeviceArrivalEventRequest;
        public event DeviceManagerEventRequestHandler OnDeviceRemovalEventRequest;
        /// <summary>
        /// Fires only after the socket has been added to WorkerSocketCollection, so handlers can
        /// already find it there.
        /// </summary>
        public event DeviceManagerEventRequestHandler OnHandshakeEventRequest;
        public event DeviceManagerEventRequestHandler OnPingEventRequest;
        /***********************************************************************/
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portNo">port number to listen on</param>
        public DeviceManagerSocketServer(int portNo)
            : base(portNo)
        {
            // XmlSocketReader pairs with ProcessMessage, which parses each message as XML;
            // VideoSocketServer sets a BER reader instead.
            Reader = new XmlSocketReader();         
        }

     
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portNumbers">port numbers to listen on</param>
        public DeviceManagerSocketServer(List<int> portNumbers) : base(portNumbers)
        {
            // Same XML reader as the single-port constructor.
            Reader = new XmlSocketReader();
        }

        #region Public Methods
        /// <summary>
        /// Sends a message to all Client Sockets attached to this socket.
        /// </summary>
        /// <param name="message">SocketMessage message</param>
        public void SendToAllClients(SocketMessage message)
        {
            // The result may be null, checked below; a null list means nothing is sent.
            List<Socket> sockets = WorkerSocketCollection.GetClientSockets();

            if (sockets != null)
            {
                for (int i = 0; i < sockets.Count; i++)
                {
                    Socket socket = sockets[i];
                    // Null entries and sockets no longer reporting Connected are skipped silently,
                    // so with three sockets of which one is closed the message goes to two.
                    if (socket != null && socket.Connected)
                    {
                        Send(message, socket);
                    }
                }
            }
        }

        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Processes the complete message read from socket.
        /// </summary>
        /// <param name="messageBytes">message bytes read from socket</param>
        /// <param name="socketState">SocketState object</param>
        protected override void ProcessMessage(byte[] messageBytes, SocketState socketState)
        {
            string messageContent = string.Empty;
            try
            {
                // Encoding.ASCII maps any byte above 127 to '?', so non-ASCII characters in the
                // XML arrive altered, and the type lookup and deserializers see that altered text.
                messageContent = Encoding.ASCII.GetString(messageBytes);
                // The type read from the XML picks the case below; a type not listed falls to
                // default.
                MessageType messageType = MessageUtility.GetXmlMessageType(messageContent);
                switch (messageType)
                {
                    case MessageType.ClientRunningDevicesInfoRequest:
                        // Deserialized before logging because the log line needs its RequestId.
                        ClientCommandRequest clientCmdRequest = MessageSerializer.Deserialize<ClientCommandRequest>(messageContent);
                        TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}", messageType.ToString(), clientCmdRequest.RequestId, Environment.NewLine + messageContent), TraceEventType.Verbose, LogType.MessageViewer);
                        // With no subscriber the request is parsed and logged but otherwise
                        // dropped; the same holds for each case below.
                        if (null != OnRunningDevicesRequest)
                        {
                            OnRunningDevicesRequest(clientCmdRequest, socketState);
                        }
                        break;
                    case MessageType.HandshakeRequest:
                        DeviceManagerEventRequest handshakeDevMgrEvRequest = MessageSerializer.Deserialize<DeviceManagerEventRequest>(messageContent);
                        TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}", messageType.ToString(), handshakeDevMgrEvRequest.RequestId, Environment.NewLine + messageContent), TraceEventType.Verbose, LogType.MessageViewer);
                        // Connect.VDM present means a VDM client, registered by VDMName with true;
                        // otherwise Connect.APP is read for AppName with false. If both are null,
                        // the NullReferenceException is caught below and no handshake event fires.
                        if (null != handshakeDevMgrEvRequest.Connect.VDM)
                        {
                            WorkerSocketCollection.Add(socketState.Socket, handshakeDevMgrEvRequest.Connect.VDM.VDMName, true);
                        }
                        else
                        {
                            WorkerSocketCollection.Add(socketState.Socket, handshakeDevMgrEvRequest.Connect.APP.AppName, false);
                        }
                        if (null != OnHandshakeEventRequest)
                        {
                            OnHandshakeEventRequest(handshakeDevMgrEvRequest, socketState);
                        }
                        break;
                    // A ping, like arrival and removal, leaves the socket registration unchanged.
                    case MessageType.PingRequest:
                        DeviceManagerEventRequest pingDevMgrEvReq = MessageSerializer.Deserialize<DeviceManagerEventRequest>(messageContent);
                        TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}", messageType.ToString(), pingDevMgrEvReq.RequestId, Environment.NewLine + messageContent), TraceEventType.Verbose, LogType.MessageViewer);
                        if (null != OnPingEventRequest)
                        {
                            OnPingEventRequest(pingDevMgrEvReq, socketState);
                        }
                        break;
                    // Arrival and removal requests are only forwarded to their events;
                    // WorkerSocketCollection is not touched for them.
                    case MessageType.DeviceArrivalRequest:
                        DeviceManagerEventRequest arrivalDevMgrEvReq = MessageSerializer.Deserialize<DeviceManagerEventRequest>(messageContent);
                        TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}", messageType.ToString(), arrivalDevMgrEvReq.RequestId, Environment.NewLine + messageContent), TraceEventType.Verbose, LogType.MessageViewer);
                        if (null != OnDeviceArrivalEventRequest)
                        {
                            OnDeviceArrivalEventRequest(arrivalDevMgrEvReq, socketState);
                        }
                        break;
                    case MessageType.DeviceRemovalRequest:
                        DeviceManagerEventRequest removalDevMgrEvReq = MessageSerializer.Deserialize<DeviceManagerEventRequest>(messageContent);
                        TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}", messageType.ToString(), removalDevMgrEvReq.RequestId, Environment.NewLine + messageContent), TraceEventType.Verbose, LogType.MessageViewer);
                        if (null != OnDeviceRemovalEventRequest)
                        {
                            OnDeviceRemovalEventRequest(removalDevMgrEvReq, socketState);
                        }
                        break;

                    // Unhandled types are logged at Error level with the full message text and
                    // raise no event.
                    default:
                        TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Received {0} message:{1}", messageType.ToString(), Environment.NewLine + messageContent), TraceEventType.Error, LogType.MessageViewer);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Covers decoding, deserialization, the handshake registration and exceptions
                // thrown by event handlers; the message is dropped after logging.
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManagerSocketServer:ProcessMessage(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), TraceEventType.Error, LogType.MessageViewer);
            }
        }
        #endregion Protected Methods
    }
}
