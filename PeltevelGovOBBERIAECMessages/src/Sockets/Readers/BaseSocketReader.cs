using System;
using System.Collections.Generic;

namespace Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers
{
    /// <summary>
    /// Splits the byte stream of a connection into complete messages.
    /// </summary>
    public abstract class BaseSocketReader
    {
        /// <summary>
        /// Takes the bytes of one read, with what an earlier read left in the state, and returns
        /// every message that is complete; the rest stays in the state for the next read.
        /// </summary>
        /// <param name="bytesRead">Number of bytes read into the state's buffer</param>
        /// <param name="state">State of the connection</param>
        /// <returns>The complete messages, in order</returns>
        public List<byte[]> ParseRequest(int bytesRead, SocketState state)
        {
            byte[] received = new byte[state.PartialMessage.Length + bytesRead];
            Buffer.BlockCopy(state.PartialMessage, 0, received, 0, state.PartialMessage.Length);
            Buffer.BlockCopy(state.Buffer, 0, received, state.PartialMessage.Length, bytesRead);

            List<byte[]> messages = new List<byte[]>();
            int offset = 0;
            int length;
            while (offset < received.Length && (length = GetMessageLength(received, offset)) > 0)
            {
                byte[] message = new byte[length];
                Buffer.BlockCopy(received, offset, message, 0, length);
                messages.Add(message);
                offset += length;
            }

            state.PartialMessage = new byte[received.Length - offset];
            Buffer.BlockCopy(received, offset, state.PartialMessage, 0, state.PartialMessage.Length);
            return messages;
        }

        /// <summary>
        /// Length of the message that starts at offset, or 0 while it is not complete.
        /// </summary>
        protected abstract int GetMessageLength(byte[] received, int offset);
    }
}
