using System;
using System.Diagnostics;
using System.Globalization;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.Utilities;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates;

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    /// <summary>
    /// SampleSocketServer provides the implementation of a Socket Server that 
    /// can communicate with a Sample Client to transfer BER-TLV messages (requests and responses).
    /// This class inherits from BaseSocketServer.
    /// </summary>
    public sealed class SampleSocketServer : BaseSocketServer
    {
        /// <summary>
        /// Delegate for SampleRequest event handler.
        /// </summary>
        public event SampleRequestHandler OnSampleRequest;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portNo">Port Number to be used for opening around the connection.</param>
        public SampleSocketServer(int portNo) 
            : base(portNo)
        {
            // The reader is set here so the base class frames incoming bytes as BER messages
            // before ProcessMessage receives them.
            Reader = new BERSocketReader();
        }

        /// <summary>
        /// Implementation of abstract ProcessMessage method from the Base class to
        /// process the request message received from the client application.
        /// </summary>
        /// <param name="messageBytes">Byte array containing the complete request message.</param>
        /// <param name="socketState">SocketState object containing the actual socket connection.</param>
        protected override void ProcessMessage(byte[] messageBytes, SocketState socketState)
        {
            // Every exception, including a failed deserialization or one thrown by an event
            // handler, is logged and swallowed, so one bad message does not stop processing for
            // the connection.
            try
            {
                // deserialize the data into BER Request Object.
                var request = new BERRequest();
                // Deserialize runs before logging, so a message that cannot be decoded is reported
                // only through the exception log.
                request.Deserialize(messageBytes);

                TraceLogger.Log(String.Format(CultureInfo.CurrentCulture, "SampleSocketServer:ProcessMessage(): Received {0} message with Request Id:{1}"
                    , request.RequestCode.ToString(), request.RequestId), TraceEventType.Verbose, LogType.SocketServer);

                // Based on the request code, invoke the corresponding delegate.
                switch (request.RequestCode)
                {
                    // Request codes other than GetSampleViewFrame are logged but otherwise ignored.
                    case BERRequestCode.GetSampleViewFrame:
                        // With no subscriber attached, the request is dropped silently after
                        // logging.
                        if (this.OnSampleRequest != null)
                            this.OnSampleRequest(request);
                        break;
                }
            }
            catch (Exception exception)
            {
                TraceLogger.Log(String.Format(CultureInfo.CurrentCulture, 
                    "SampleSocketServer:ProcessMessage(): Exception - {0}",
                    exception.Message + Environment.NewLine + exception.StackTrace), TraceEventType.Error, LogType.SocketServer);
            }
        }

    }
}
