using Peltevel.Gov.OBBERIA.EC.Messages;

namespace Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates
{
    /// <summary>
    /// Notify the event generation for Device Event Request
    /// </summary>
    /// <param name="deviceEventRequest">data holder of the request</param>
    public delegate void DeviceEventRequestHandler(DeviceEventRequest deviceEventRequest);
}
