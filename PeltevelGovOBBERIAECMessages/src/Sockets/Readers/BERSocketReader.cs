namespace Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers
{
    /// <summary>
    /// Each BER message is one TLV: a tag byte, then a short-form length byte, or 0x80 plus the
    /// count of the big-endian length bytes that follow, then the content.
    /// </summary>
    public class BERSocketReader : BaseSocketReader
    {
        protected override int GetMessageLength(byte[] received, int offset)
        {
            int available = received.Length - offset;
            if (available < 2)
                return 0;

            int headerLength = 2;
            long contentLength = received[offset + 1];
            if ((contentLength & 0x80) != 0)
            {
                int lengthBytes = (int)(contentLength & 0x7F);
                if (available < headerLength + lengthBytes)
                    return 0;

                contentLength = 0;
                for (int i = 0; i < lengthBytes; i++)
                    contentLength = (contentLength << 8) | received[offset + headerLength + i];
                headerLength += lengthBytes;
            }

            long messageLength = headerLength + contentLength;
            return available < messageLength ? 0 : (int)messageLength;
        }
    }
}
