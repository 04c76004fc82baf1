namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// Tells a BER request from a BER response on the wire.
    /// </summary>
    public enum BERMessageType
    {
        Request,
        Response
    }
}
