namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// This class holds the socket messages that are transmitted on the wire 
    /// between the devices and clients
    /// </summary>
    public class SocketMessage
    {
        /// <summary>
        /// Identifies whether the message is a request or response
        /// </summary>
        public bool IsRequest { get; set; }

        /// <summary>
        /// Unique identifier that correlates the request and a response. This is available of in Combo and Individual XMLs
        /// BER messages doesn't contain this
        /// </summary>
        public string CorrelationID { get; set; }

        /// <summary>
        /// Various messages that are supported that include request and reponse both
        /// </summary>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// The byte array containing the serialized message itself. Deserialization would be done in lower layers
        /// </summary>
        public byte[] Message { get; set; }
    }
}
