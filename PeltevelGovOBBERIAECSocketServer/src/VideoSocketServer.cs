/*
 * Decodes each received BER message into a BERRequest and raises OnFrameRequest for GetSampleFrame
 * requests, passing only the request with no SocketState. Other request codes are ignored without
 * logging, and exceptions from decoding or from a handler are logged and swallowed.
 */
#region Reference NameSpaces
using System;
using System.Globalization;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates;
using Peltevel.Gov.OBBERIA.EC.Utilities;
#endregion Reference NameSpaces

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    public sealed class VideoSocketServer : BaseSocketServer
    {
        /****************************Event Declarations*************************/
        public event FrameRequestHandler OnFrameRequest;
        /***********************************************************************/
        public VideoSocketServer(int portNo): base(portNo)
        {
            // The BER reader pairs with BERRequest.Deserialize below, unlike the XML reader of the
            // device manager server.
            Reader = new BERSocketReader();
        }

        protected override void ProcessMessage(byte[] messageBytes, SocketState socketState)
        {
            try
            {
                BERRequest request = new BERRequest();
                request.Deserialize(messageBytes);
                // Only GetSampleFrame is acted on; any other code falls to default and is dropped.
                switch (request.RequestCode)
                { 
                    case BERRequestCode.GetSampleFrame:
                        if (null != OnFrameRequest)
                            OnFrameRequest(request);
                            break;
                    default:
                            break;
                }
            }
            catch (Exception ex)
            {
                // Nothing is sent back to the client here; a failed request is only logged.
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VideoSocketServer:ProcessMessage(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.MessageViewer);
            }
        }
    }
}
