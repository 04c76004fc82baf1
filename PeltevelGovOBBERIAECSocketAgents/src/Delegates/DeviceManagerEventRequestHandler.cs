using Peltevel.Gov.OBBERIA.EC.Messages;

namespace Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates
{
    /// <summary>
    /// Notify the event generation for Device Manager Event Request
    /// </summary>
    /// <param name="deviceManagerEventRequest">data holder of the request</param>
    public delegate void DeviceManagerEventRequestHandler(DeviceManagerEventRequest deviceManagerEventRequest);
}
