/*
 * Turns each inbound message into a typed request or response and raises the event that matches
 * its type. ProcessMessage decodes the bytes as ASCII and reads the message type from the XML
 * text. It then deserializes the text into a DeviceCommandRequest or DeviceEventResponse, logs it
 * to file at verbose level, and passes it to the subscribers of one event. The constructor pairs
 * this parsing with an XmlSocketReader.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.Utilities;

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    public sealed class XmlSocketServer : BaseSocketServer
    {
        #region Events

        /// <summary>
        /// The four command events share one handler type and are told apart only by the message
        /// type that raises them.
        /// </summary>
        public event DeviceCommandRequestHandler OnSubscriptionRequest;
        public event DeviceCommandRequestHandler OnStartCaptureRequest;
        public event DeviceCommandRequestHandler OnForceCaptureRequest;
        public event DeviceCommandRequestHandler OnStopCaptureRequest;
        /// <summary>
        /// Raised for capture-complete messages, the only case here that deserializes to
        /// DeviceEventResponse instead of DeviceCommandRequest.
        /// </summary>
        public event DeviceEventResponseHandler OnCaptureCompleteResponse;
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The port number is handed unchanged to the base server.
        /// </summary>
        public XmlSocketServer(int portNo)
            : base(portNo)
        {
            // Sets the inherited Reader to an XmlSocketReader, matching the XML parsing done in
            // ProcessMessage.
            Reader = new XmlSocketReader();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Any exception from decoding, type detection, deserialization or a subscriber's handler
        /// is caught at the end and logged, and it is not rethrown to the caller.
        /// </summary>
        protected override void ProcessMessage(byte[] messageBytes, SocketState socketState)
        {
            // Declared before the try block but only set inside it.
            string message = string.Empty;

            try
            {
                // ASCII decoding turns every byte above 127 into '?', so non-ASCII content in the
                // XML is altered before it is parsed.
                message = Encoding.ASCII.GetString(messageBytes);
                // The type is read from the raw text first, because it decides which class the
                // text is deserialized into.
                MessageType messageType = MessageUtility.GetXmlMessageType(message);
                switch (messageType)
                {
                    case MessageType.EventSubscriptionRequest:
                        {
                            // Each case repeats the same steps: deserialize to the class for that
                            // type, log the RequestId followed by the raw XML on a new line, then
                            // raise the event.
                            DeviceCommandRequest request = MessageSerializer.Deserialize<DeviceCommandRequest>(message);
                            TraceLogger.Log(String.Format(CultureInfo.CurrentCulture,
                                                          "XmlSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}",
                                                          messageType.ToString(), request.RequestId,
                                                          Environment.NewLine + message), TraceEventType.Verbose,
                                            LogType.FileOnly);
                            // With no subscribers the request is only logged; nothing is sent back
                            // from here.
                            if (OnSubscriptionRequest != null)
                                OnSubscriptionRequest(request);

                            break;
                        }
                    case MessageType.StartCaptureRequest:
                        {
                            DeviceCommandRequest request = MessageSerializer.Deserialize<DeviceCommandRequest>(message);
                            TraceLogger.Log(String.Format(CultureInfo.CurrentCulture,
                                                          "XmlSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}",
                                                          messageType.ToString(), request.RequestId,
                                                          Environment.NewLine + message), TraceEventType.Verbose,
                                            LogType.FileOnly);
                            // Start, force and stop requests differ only in which event receives
                            // the deserialized request.
                            if (OnStartCaptureRequest != null)
                                OnStartCaptureRequest(request);

                            break;
                        }
                    case MessageType.ForceCaptureRequest:
                        {
                            DeviceCommandRequest request = MessageSerializer.Deserialize<DeviceCommandRequest>(message);
                            TraceLogger.Log(String.Format(CultureInfo.CurrentCulture,
                                                          "XmlSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}",
                                                          messageType.ToString(), request.RequestId,
                                                          Environment.NewLine + message), TraceEventType.Verbose,
                                            LogType.FileOnly);
                            if (OnForceCaptureRequest != null)
                                OnForceCaptureRequest(request);

                            break;
                        }
                    case MessageType.StopCaptureRequest:
                        {
                            DeviceCommandRequest request = MessageSerializer.Deserialize<DeviceCommandRequest>(message);
                            TraceLogger.Log(String.Format(CultureInfo.CurrentCulture,
                                                          "XmlSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}",
                                                          messageType.ToString(), request.RequestId,
                                                          Environment.NewLine + message), TraceEventType.Verbose,
                                            LogType.FileOnly);
                            if (OnStopCaptureRequest != null)
                                OnStopCaptureRequest(request);

                            break;
                        }
                    case MessageType.CaptureCompleteEventResponse:
                        {
                            DeviceEventResponse response = MessageSerializer.Deserialize<DeviceEventResponse>(message);
                            TraceLogger.Log(String.Format(CultureInfo.CurrentCulture,
                                                          "XmlSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}{2}",
                                                          messageType.ToString(), response.RequestId,
                                                          Environment.NewLine + message), TraceEventType.Verbose,
                                            LogType.FileOnly);
                            // The response goes only to subscribers of OnCaptureCompleteResponse;
                            // no command event is raised for it.
                            if (OnCaptureCompleteResponse != null)
                                OnCaptureCompleteResponse(response);
                            break;
                        }
                    default:
                        {
                            // Any type without a case above is logged as an error together with
                            // the full text and then ignored.
                            TraceLogger.Log(
                                String.Format(CultureInfo.CurrentCulture,
                                              "XmlSocketServer:ProcessMessage(): Received {0} message:{1}", messageType,
                                              Environment.NewLine + message), TraceEventType.Error, LogType.FileOnly);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Goes to the file log only, with the message and stack trace joined by a newline.
                TraceLogger.Log(String.Format(CultureInfo.CurrentCulture,
                                              "XmlSocketServer:ProcessMessage(): Exception - {0}",
                                              ex.Message + Environment.NewLine + ex.StackTrace), TraceEventType.Error,
                                LogType.FileOnly);
            }

        }
        #endregion  
    }

}
