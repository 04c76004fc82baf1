namespace Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates
{
    /// <summary>
    /// Notify the event generation for Device Manager Response
    /// </summary>
    /// <param name="deviceManagerEventResponse">data holder of the response</param>
    public delegate void DeviceManagerEventResponseHandler(Messages.DeviceManagerEventResponse deviceManagerEventResponse);
}
