namespace Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates
{
    /// <summary>
    /// Notify the event generation for Device Command Response
    /// </summary>
    /// <param name="deviceCommandResponse">data holder of the response</param>
    public delegate void DeviceCommandResponseHandler(Messages.DeviceCommandResponse deviceCommandResponse);
}
