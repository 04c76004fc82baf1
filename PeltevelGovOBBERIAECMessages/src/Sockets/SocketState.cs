using System.Net.Sockets;
using Peltevel.Gov.OBBERIA.EC.Messages;

namespace Peltevel.Gov.OBBERIA.EC.Sockets.Common
{
    /// <summary>
    /// State of one connection, handed to every read and send on it.
    /// </summary>
    public class SocketState
    {
        /// <summary>
        /// The connected socket
        /// </summary>
        public Socket Socket { get; set; }

        /// <summary>
        /// Receive buffer for one read
        /// </summary>
        public byte[] Buffer { get; set; }

        /// <summary>
        /// Kind of the message being sent
        /// </summary>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// Set when a send on this state failed
        /// </summary>
        public bool IsSendException { get; set; }

        /// <summary>
        /// Set when a read on this state failed
        /// </summary>
        public bool IsReadException { get; set; }

        /// <summary>
        /// Bytes of a message that is not complete yet, kept by the reader until the next read
        /// </summary>
        public byte[] PartialMessage { get; set; }

        /// <summary>
        /// Creates the state with a receive buffer of the given size
        /// </summary>
        /// <param name="bufferSize">Size of the receive buffer</param>
        public SocketState(int bufferSize)
        {
            Buffer = new byte[bufferSize];
            PartialMessage = new byte[0];
        }
    }
}
