/*
 * Holds shared string constants for the messages: XML markup fragments and the element names of
 * the message types. Every member is a const and the class can't be instantiated.
 */
namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// This class is used to hold all the constants used by the messages.
    /// </summary>
    public sealed class Constants
    {
        public const string Space = " ";
        public const string BeginOfStartNode = "<";
        public const string BeginOfEndingNode = "</";
        public const string EndOfEndingNode = ">";
        public const string BeginOfXMLNode = "<?";
        public const string EndOfXMLNode = "?>";

        /// <summary>
        /// These match the class names of the XmlRoot-marked message types, such as
        /// ClientCommandResponse and DeviceManagerEventResponse, which XmlSerializer uses as root
        /// element names.
        /// </summary>
        public const string DeviceManagerEventRequest = "DeviceManagerEventRequest";
        public const string DeviceManagerEventResponse = "DeviceManagerEventResponse";
        public const string DeviceCommandRequest = "DeviceCommandRequest";
        public const string DeviceCommandResponse = "DeviceCommandResponse";
        public const string DeviceEventRequest = "DeviceEventRequest";
        public const string DeviceEventResponse = "DeviceEventResponse";
        public const string ClientCommandRequest = "ClientCommandRequest";
        public const string ClientCommandResponse = "ClientCommandResponse";

        /// <summary>
        /// A private constructor stops instances, so members are read only through the type name.
        /// </summary>
        private Constants() { }
    }
}
