using System.IO;
using System.Xml.Serialization;

namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// Turns the generated message classes into XML text and back.
    /// </summary>
    public sealed class MessageSerializer
    {
        private MessageSerializer() { }

        /// <summary>
        /// Writes the message with an XML declaration and the default namespace declarations, so
        /// the root element name is always followed by a space, as MessageUtility.GetRootNode
        /// requires.
        /// </summary>
        /// <param name="message">Instance of a generated message class</param>
        /// <returns>The XML text</returns>
        public static string Serialize(object message)
        {
            XmlSerializer serializer = new XmlSerializer(message.GetType());
            using (StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                serializer.Serialize(writer, message);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads a message of the given type from its XML text.
        /// </summary>
        /// <param name="xml">The XML text</param>
        /// <returns>The message</returns>
        public static T Deserialize<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
