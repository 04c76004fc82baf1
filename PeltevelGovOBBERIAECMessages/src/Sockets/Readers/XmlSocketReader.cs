using System;
using System.Text;
using Peltevel.Gov.OBBERIA.EC.Messages;

namespace Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers
{
    /// <summary>
    /// XML messages travel as bare ASCII text without a length prefix; a message ends with the
    /// end tag of its root element.
    /// </summary>
    public class XmlSocketReader : BaseSocketReader
    {
        protected override int GetMessageLength(byte[] received, int offset)
        {
            string text = Encoding.ASCII.GetString(received, offset, received.Length - offset);
            string root;
            try
            {
                root = MessageUtility.GetRootNode(text);
            }
            catch (ArgumentOutOfRangeException)
            {
                // The start tag of the root element has not fully arrived yet.
                return 0;
            }

            string endNode = Constants.BeginOfEndingNode + root + Constants.EndOfEndingNode;
            int index = text.IndexOf(endNode, StringComparison.Ordinal);
            return index < 0 ? 0 : index + endNode.Length;
        }
    }
}
