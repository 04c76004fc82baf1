using Peltevel.Gov.OBBERIA.EC.Messages;

namespace Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates
{
    /// <summary>
    /// Notify the event for Image Sample Response
    /// </summary>
    /// <param name="response">data holder of the response</param>
    public delegate void SampleResponseHandler(BERResponse response);
}
