/*
 * Helpers that classify, inspect and convert the protocol's XML messages. GetXmlMessageType first
 * asks CorrelationIDDictionary whether the message's requestId already maps to a type. Only
 * otherwise does it deserialize the XML through MessageSerializer into the class matching the root
 * and pick the type from whichever child element is present. GetRootNode reads the root element
 * name by plain string searching rather than XML parsing. ConvertToClientCommandResponse copies a
 * device arrival record, with its capability lists, into the client-facing response shape.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Security.Cryptography;

namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    public class MessageUtility
    {
        /// <summary>
        /// The private constructor keeps callers from creating instances, so members are reached
        /// only through the class name.
        /// </summary>
        private MessageUtility() { }


        /// <summary>
        /// On the fallback path the XML is parsed twice, once here with XDocument and once inside
        /// MessageSerializer.
        /// </summary>
        public static MessageType GetXmlMessageType(string xml)
        {

            XDocument message = XDocument.Parse(xml);

            // Takes the requestId of the first element in document order that carries one, the
            // root included; if no element has it, First throws InvalidOperationException, so
            // every message passed here needs a requestId somewhere.
            string requestId = message.Descendants().Attributes("requestId").First().Value;
            MessageType correlatedMessageType = CorrelationIDDictionary.Correlate(requestId);
            // A correlated type other than the enum's default skips the structural checks below,
            // so a known request id decides the type even if the body would classify differently.
            if (correlatedMessageType != default(MessageType))
                return correlatedMessageType;

            string rootNodeName = message.Root.Name.LocalName;

            // Each case tests child properties in a fixed order and the first non-null one
            // decides, so a message carrying both Arrival and Removal is reported as an arrival.
            switch (rootNodeName)
            {
                case "DeviceManagerEventRequest":
                    var dmer = MessageSerializer.Deserialize<DeviceManagerEventRequest>(xml);
                    if (dmer.Arrival != null)
                        return MessageType.DeviceArrivalRequest;
                    else if (dmer.Removal != null)
                        return MessageType.DeviceRemovalRequest;
                    else if (dmer.Connect != null)
                        return MessageType.HandshakeRequest;
                    else if (dmer.Ping != null)
                        return MessageType.PingRequest;
                    break;
                case "DeviceManagerEventResponse":
                    var dmes = MessageSerializer.Deserialize<DeviceManagerEventResponse>(xml);
                    if (dmes.ConnectResponse != null)
                        return MessageType.HandshakeResponse;
                    break;
                case "DeviceCommandRequest":
                    var dcr = MessageSerializer.Deserialize<DeviceCommandRequest>(xml);
                    if (dcr.StartCapture != null)
                        return MessageType.StartCaptureRequest;
                    else if (dcr.StopCapture != null)
                        return MessageType.StopCaptureRequest;
                    else if (dcr.ForceCapture != null)
                        return MessageType.ForceCaptureRequest;
                    else if (dcr.Subscribe != null)
                        return MessageType.EventSubscriptionRequest;
                    break;
                case "DeviceCommandResponse":
                    var dcre = MessageSerializer.Deserialize<DeviceCommandResponse>(xml);
                    // Only the Video child is checked, so a response carrying just Return or State
                    // ends as Unknown.
                    if (dcre.Video != null)
                        return MessageType.StartCaptureResponse;
                    break;
                case "DeviceEventRequest":
                    var der = MessageSerializer.Deserialize<DeviceEventRequest>(xml);
                    if (der.CaptureComplete != null)
                        return MessageType.CaptureCompleteEventRequest;
                    else if (der.Detection != null)
                        return MessageType.DetectionEventRequest;
                    else if (der.UserFeedback != null)
                        return MessageType.UserFeedbackEventRequest;
                    break;
                case "ClientCommandRequest":
                    var ccr = MessageSerializer.Deserialize<ClientCommandRequest>(xml);
                    if (ccr.RunningDevicesInfo != null)
                        return MessageType.ClientRunningDevicesInfoRequest;
                    break;
                case "ClientCommandResponse":
                    var ccre = MessageSerializer.Deserialize<ClientCommandResponse>(xml);
                    if (ccre.RunningDevicesInfo != null)
                        return MessageType.ClientRunningDevicesInfoResponse;
                    break;
                default:
                    break;
            }

            // Reached for unlisted root names and for known roots whose expected child elements
            // are all absent.
            return MessageType.Unknown;
        }

        /// <summary>
        /// The name is read from just after the first '&lt;' up to the first space in the text, so
        /// the tag name must be followed by a space; with no space at all, IndexOf returns -1 and
        /// Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetRootNode(string xml)
        {
            string root = String.Empty;
            int charCount;

            // Check if there is a XML declaration
            int index1 = xml.IndexOf("?>", StringComparison.CurrentCultureIgnoreCase);
            if (index1 == -1)
            {
                // No XML declaration found. Search for root node
                charCount = xml.IndexOf(" ", StringComparison.CurrentCultureIgnoreCase);
                // Example: for <DeviceEventRequest requestId="1"> the first space is at 19, and
                // Substring(1, 18) yields DeviceEventRequest.
                root = xml.Substring(1, charCount - 1);
            }
            else
            {
                xml = xml.Substring(index1 + 2).Trim();

                int index2 = xml.IndexOf("<", StringComparison.CurrentCultureIgnoreCase) + 1;
                charCount = xml.IndexOf(" ", StringComparison.CurrentCultureIgnoreCase);
                // Here charCount - 1 is a length, so the name comes out right when '<' is the
                // first character after trimming, giving index2 = 1; with <Ping vdmName="x"> the
                // space is at 5 and Substring(1, 4) yields Ping.
                root = xml.Substring(index2, charCount - 1);
            }

            return root;
        }

        /// <summary>
        /// Capabilities must not be null, and neither may any VideoFormats element or its
        /// FrameType, since each is dereferenced without a check.
        /// </summary>
        public static ClientCommandResponseArrival ConvertToClientCommandResponse(DeviceManagerEventRequestArrival deviceArrival)
        {
            ClientCommandResponseArrival clientArrival = new ClientCommandResponseArrival();

            clientArrival.DeviceURI = deviceArrival.DeviceURI;
            clientArrival.Modality = deviceArrival.Modality;
            clientArrival.DeviceMake = deviceArrival.DeviceMake;
            clientArrival.DeviceModel = deviceArrival.DeviceModel;
            clientArrival.HardwareRev = deviceArrival.HardwareRev;
            clientArrival.FirmwareRev = deviceArrival.FirmwareRev;
            clientArrival.SerialNumber = deviceArrival.SerialNumber;

            // The capabilities object, both arrays and every format and frame type object are
            // created new, so the result shares none of these instances with the source.
            clientArrival.Capabilities = new ClientCommandResponseArrivalCapabilities();
            clientArrival.Capabilities.AutoCapture = deviceArrival.Capabilities.AutoCapture;
            clientArrival.Capabilities.Detection = deviceArrival.Capabilities.Detection;
            clientArrival.Capabilities.DisableAutoCapture = deviceArrival.Capabilities.DisableAutoCapture;
            clientArrival.Capabilities.GraphicalFeedback = deviceArrival.Capabilities.GraphicalFeedback;
            clientArrival.Capabilities.UserFeedback = deviceArrival.Capabilities.UserFeedback;
            clientArrival.Capabilities.Video = deviceArrival.Capabilities.Video;

            // A null VideoFormats list stays null on the client side, an empty array yields an
            // empty array, and element order and indices are kept.
            if (deviceArrival.Capabilities.VideoFormats != null)
            {
                clientArrival.Capabilities.VideoFormats = new ClientCommandResponseArrivalCapabilitiesVideoFormat[deviceArrival.Capabilities.VideoFormats.Length];
                for (int i = 0; i < deviceArrival.Capabilities.VideoFormats.Length; i++)
                {
                    ClientCommandResponseArrivalCapabilitiesVideoFormat format = new ClientCommandResponseArrivalCapabilitiesVideoFormat();
                    format.Modality = deviceArrival.Capabilities.VideoFormats[i].Modality;
                    format.VideoFormatId = deviceArrival.Capabilities.VideoFormats[i].VideoFormatId;

                    format.FrameType = new ClientCommandResponseArrivalCapabilitiesVideoFormatFrameType();
                    format.FrameType.PixelFormat = deviceArrival.Capabilities.VideoFormats[i].FrameType.PixelFormat;
                    format.FrameType.PixelResolution = deviceArrival.Capabilities.VideoFormats[i].FrameType.PixelResolution;
                    format.FrameType.BiometricPosition = deviceArrival.Capabilities.VideoFormats[i].FrameType.BiometricPosition;
                    format.FrameType.Size = deviceArrival.Capabilities.VideoFormats[i].FrameType.Size;

                    clientArrival.Capabilities.VideoFormats[i] = format;
                }
            }

            // Sample formats follow the same rule: a source of 2 formats gives a 2-element array
            // with each new client object at the same index.
            if (deviceArrival.Capabilities.SampleFormats != null)
            {
                clientArrival.Capabilities.SampleFormats = new ClientCommandResponseArrivalCapabilitiesSampleFormat[deviceArrival.Capabilities.SampleFormats.Length];
                for (int i = 0; i < deviceArrival.Capabilities.SampleFormats.Length; i++)
                {
                    ClientCommandResponseArrivalCapabilitiesSampleFormat format = new ClientCommandResponseArrivalCapabilitiesSampleFormat();
                    format.FormatId = deviceArrival.Capabilities.SampleFormats[i].FormatId;
                    format.PixelResolution = deviceArrival.Capabilities.SampleFormats[i].PixelResolution;
                    format.SampleFormatId = deviceArrival.Capabilities.SampleFormats[i].SampleFormatId;
                    format.Size = deviceArrival.Capabilities.SampleFormats[i].Size;
                    format.Views = deviceArrival.Capabilities.SampleFormats[i].Views;

                    clientArrival.Capabilities.SampleFormats[i] = format;
                }
            }
            return clientArrival;
        }
    }
}
