/*
 * Callback signatures that the socket servers raise once a received message has been decoded;
 * handlers that also take a SocketState get the connection the request arrived on.
 */
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;

namespace Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates
{
    public delegate void RunningDevicesRequestHandler(ClientCommandRequest runningDevicesRequest,
                                                     SocketState socketState);

    /// <summary>
    /// DeviceManagerSocketServer uses this one signature for its handshake, ping, arrival and
    /// removal events.
    /// </summary>
    public delegate void DeviceManagerEventRequestHandler(DeviceManagerEventRequest eventRequest, 
                                                                SocketState socketState);

    public delegate void DeviceEventResponseHandler(DeviceEventResponse eventResponse);

    public delegate void DeviceCommandRequestHandler(DeviceCommandRequest commandRequest);

    public delegate void SocketServerStartedHandler();
    
    public delegate void FrameRequestHandler(BERRequest getFrameRequest);

    public delegate void SampleRequestHandler(BERRequest getSampleRequest);

}
