using Peltevel.Gov.OBBERIA.EC.Messages;
namespace Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates
{
    /// <summary>
    /// Notify the event generation for Video Frame Response
    /// </summary>
    /// <param name="response">data holder of the response</param>
    public delegate void VideoFrameResponseHandler(BERResponse response);
}
