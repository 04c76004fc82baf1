/*
 * Checks the message library: how GetXmlMessageType types an XML message by its root element and
 * child elements, or by a request id registered in CorrelationIDDictionary for a reply with no
 * typing content. It also checks how an arrival is copied into the client shape, that BER messages
 * survive a round trip, and how the socket readers frame messages across reads.
 * CorrelationIDDictionary is process-wide, so each test registers fresh Guid ids and cannot meet
 * another test's entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Xunit;

namespace Peltevel.Gov.OBBERIA.EC.Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// Each row pairs a message with the type it must get. The rows with two children show
        /// which child decides: Arrival over Ping, and StartCapture over StopCapture.
        /// </summary>
        public static IEnumerable<object[]> MessagesOfEachKind()
        {
            // This id is never added to CorrelationIDDictionary, so the replies in these rows are
            // typed by their content alone.
            string id = Guid.NewGuid().ToString();
            yield return new object[] { new DeviceManagerEventRequest { RequestId = id, Arrival = new DeviceManagerEventRequestArrival(), Ping = new DeviceManagerEventRequestPing() }, MessageType.DeviceArrivalRequest };
            yield return new object[] { new DeviceManagerEventRequest { RequestId = id, Removal = new DeviceManagerEventRequestRemoval() }, MessageType.DeviceRemovalRequest };
            yield return new object[] { new DeviceManagerEventRequest { RequestId = id, Connect = new DeviceManagerEventRequestConnect() }, MessageType.HandshakeRequest };
            yield return new object[] { new DeviceManagerEventRequest { RequestId = id, Ping = new DeviceManagerEventRequestPing() }, MessageType.PingRequest };
            // A request with no child element gives Unknown rather than a guess.
            yield return new object[] { new DeviceManagerEventRequest { RequestId = id }, MessageType.Unknown };
            yield return new object[] { new DeviceManagerEventResponse { RequestId = id, ConnectResponse = new DeviceManagerEventResponseConnectResponse() }, MessageType.HandshakeResponse };
            yield return new object[] { new DeviceCommandRequest { RequestId = id, StartCapture = new DeviceCommandRequestStartCapture(), StopCapture = new object() }, MessageType.StartCaptureRequest };
            yield return new object[] { new DeviceCommandRequest { RequestId = id, StopCapture = new object() }, MessageType.StopCaptureRequest };
            yield return new object[] { new DeviceCommandRequest { RequestId = id, ForceCapture = new object() }, MessageType.ForceCaptureRequest };
            yield return new object[] { new DeviceCommandRequest { RequestId = id, Subscribe = new[] { new DeviceCommandRequestEvent { EventCategory = EventCategoryType.CaptureComplete } } }, MessageType.EventSubscriptionRequest };
            yield return new object[] { new DeviceCommandResponse { RequestId = id, Video = new DeviceCommandResponseVideo() }, MessageType.StartCaptureResponse };
            yield return new object[] { new DeviceEventRequest { RequestId = id, CaptureComplete = new DeviceEventRequestCaptureComplete() }, MessageType.CaptureCompleteEventRequest };
            yield return new object[] { new DeviceEventRequest { RequestId = id, Detection = new DeviceEventRequestDetection() }, MessageType.DetectionEventRequest };
            yield return new object[] { new DeviceEventRequest { RequestId = id, UserFeedback = new[] { new DeviceEventRequestMessage { Action = ActionType.MoveBack } } }, MessageType.UserFeedbackEventRequest };
            yield return new object[] { new ClientCommandRequest { RequestId = id, RunningDevicesInfo = new object() }, MessageType.ClientRunningDevicesInfoRequest };
            yield return new object[] { new ClientCommandResponse { RequestId = id, RunningDevicesInfo = new ClientCommandResponseArrival[0] }, MessageType.ClientRunningDevicesInfoResponse };
        }

        [Theory]
        [MemberData(nameof(MessagesOfEachKind))]
        public void GetXmlMessageType_TypesEachMessageByItsRootAndContent(object message, MessageType expected)
        {
            Assert.Equal(expected, MessageUtility.GetXmlMessageType(MessageSerializer.Serialize(message)));
        }

        /// <summary>
        /// This reply has no content child, so only the registered id can type it. Registered as
        /// PingRequest, it gives PingResponse once, because the lookup removes the id. The same
        /// reply a second time therefore gives Unknown.
        /// </summary>
        [Fact]
        public void GetXmlMessageType_TypesAReplyByItsRequestIdOnce()
        {
            string id = Guid.NewGuid().ToString();
            string reply = MessageSerializer.Serialize(new DeviceManagerEventResponse { RequestId = id, Return = new DeviceManagerEventResponseReturn() });
            CorrelationIDDictionary.Add(id, MessageType.PingRequest);

            Assert.True(CorrelationIDDictionary.Contains(id));
            Assert.Equal(MessageType.PingResponse, MessageUtility.GetXmlMessageType(reply));
            Assert.False(CorrelationIDDictionary.Contains(id));
            Assert.Equal(MessageType.Unknown, MessageUtility.GetXmlMessageType(reply));
        }

        /// <summary>
        /// Each of the 20000 ids should be typed by exactly one of the two threads, so the count
        /// summed over both must equal the number of ids. Handing an id out twice would push the
        /// sum above it, and losing one would pull it below.
        /// </summary>
        [Fact]
        public async Task Correlate_TypesEachIdOnceWhenTwoThreadsCorrelateItAtOnce()
        {
            string[] ids = new string[20000];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = Guid.NewGuid().ToString();
                CorrelationIDDictionary.Add(ids[i], MessageType.PingRequest);
            }

            // Two readers may correlate the same reply at once: the barrier lines them up on each id.
            int typed = 0;
            // With two participants, SignalAndWait holds each thread until the other arrives, so
            // both call Correlate on the same id at the same moment.
            Barrier together = new Barrier(2);
            Action correlateAll = () =>
            {
                try
                {
                    foreach (string id in ids)
                    {
                        together.SignalAndWait();
                        if (CorrelationIDDictionary.Correlate(id) == MessageType.PingResponse)
                            Interlocked.Increment(ref typed);
                    }
                }
                finally
                {
                    // If one thread throws and leaves the loop, removing it lets the other
                    // thread's SignalAndWait go on alone instead of blocking for good.
                    together.RemoveParticipant();
                }
            };
            await Task.WhenAll(Task.Run(correlateAll), Task.Run(correlateAll));

            Assert.Equal(ids.Length, typed);
        }

        /// <summary>
        /// The first case carries a declaration, a CRLF and a utf-16 encoding attribute before the
        /// root, and the root must still be found.
        /// </summary>
        [Theory]
        [InlineData("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<DeviceCommandRequest requestId=\"1\"><ForceCapture /></DeviceCommandRequest>")]
        [InlineData("<DeviceCommandRequest requestId=\"1\"><ForceCapture /></DeviceCommandRequest>")]
        public void GetRootNode_NamesTheRootWithOrWithoutDeclaration(string xml)
        {
            Assert.Equal("DeviceCommandRequest", MessageUtility.GetRootNode(xml));
        }

        /// <summary>
        /// Only the fields set on the arrival are checked against the copy. Unset ones keep their
        /// defaults: Detection stays false and SampleFormats stays null. The video formats keep
        /// their order and their nested frame types.
        /// </summary>
        [Fact]
        public void ConvertToClientCommandResponse_CopiesTheArrivalIntoTheClientShape()
        {
            DeviceManagerEventRequestArrival arrival = new DeviceManagerEventRequestArrival
            {
                DeviceURI = "127.0.0.1:5001", Modality = ModalityType.Iris, DeviceMake = "Make", DeviceModel = "Model",
                HardwareRev = "1.0", FirmwareRev = "2.1", SerialNumber = "10427",
                Capabilities = new DeviceManagerEventRequestArrivalCapabilities
                {
                    AutoCapture = true, Video = true,
                    VideoFormats = new[]
                    {
                        new DeviceManagerEventRequestArrivalCapabilitiesVideoFormat { VideoFormatId = 1, FrameType = new DeviceManagerEventRequestArrivalCapabilitiesVideoFormatFrameType { PixelFormat = "Gray8", BiometricPosition = BiometricPositionType.BP_IRIS_LEFT } },
                        new DeviceManagerEventRequestArrivalCapabilitiesVideoFormat { VideoFormatId = 2, FrameType = new DeviceManagerEventRequestArrivalCapabilitiesVideoFormatFrameType { PixelFormat = "Gray16" } }
                    }
                }
            };

            ClientCommandResponseArrival copy = MessageUtility.ConvertToClientCommandResponse(arrival);

            Assert.Equal(new[] { "127.0.0.1:5001", "Make", "Model", "1.0", "2.1", "10427" }, new[] { copy.DeviceURI, copy.DeviceMake, copy.DeviceModel, copy.HardwareRev, copy.FirmwareRev, copy.SerialNumber });
            Assert.True(copy.Capabilities.AutoCapture && copy.Capabilities.Video && !copy.Capabilities.Detection);
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(copy.Capabilities.VideoFormats, format => format.VideoFormatId));
            Assert.Equal(BiometricPositionType.BP_IRIS_LEFT, copy.Capabilities.VideoFormats[0].FrameType.BiometricPosition);
            Assert.Equal("Gray16", copy.Capabilities.VideoFormats[1].FrameType.PixelFormat);
            Assert.Null(copy.Capabilities.SampleFormats);
        }

        /// <summary>
        /// The data is longer than 65535 bytes, so its length cannot fit a two-byte length field.
        /// The fixed seed makes the data the same on every run.
        /// </summary>
        [Fact]
        public void BERMessages_RoundTrip()
        {
            byte[] data = new byte[70000];
            new Random(1).NextBytes(data);
            BERResponse response = new BERResponse
            {
                RequestId = "response-1",
                Return = new BERReturn { ReturnValue = ReturnValueCode.Failure, FailureReason = FailureReasonCode.DeviceNotReadyForCapture },
                BiometricSample = new BERBiometricSample { Format = "ISO_IEC_19794_6_2005", Data = data }
            };
            BERRequest request = new BERRequest { RequestId = "request-1", RequestCode = BERRequestCode.GetSampleViewFrame };

            BERResponse responseRead = new BERResponse();
            BERRequest requestRead = new BERRequest();
            // Deserialize reports success as true and fills the object it is called on.
            Assert.True(responseRead.Deserialize(response.Serialize()));
            Assert.True(requestRead.Deserialize(request.Serialize()));

            Assert.Equal(BERMessageType.Response, responseRead.MessageType);
            Assert.Equal("response-1", responseRead.RequestId);
            Assert.Equal(ReturnValueCode.Failure, responseRead.Return.ReturnValue);
            Assert.Equal(FailureReasonCode.DeviceNotReadyForCapture, responseRead.Return.FailureReason);
            Assert.Equal("ISO_IEC_19794_6_2005", responseRead.BiometricSample.Format);
            Assert.Equal(data, responseRead.BiometricSample.Data);
            Assert.Equal(BERMessageType.Request, requestRead.MessageType);
            Assert.Equal("request-1", requestRead.RequestId);
            Assert.Equal(BERRequestCode.GetSampleViewFrame, requestRead.RequestCode);
            // A short byte sequence that is no serialized request must make Deserialize return
            // false rather than throw.
            Assert.False(requestRead.Deserialize(new byte[] { 0x04, 0x01, 0x00 }));
        }

        /// <summary>
        /// Rows pair a reader with one whole message in its framing: XML for the XML reader, and
        /// for the BER reader both a response carrying 300 data bytes and a request with no sample.
        /// </summary>
        public static IEnumerable<object[]> Readers()
        {
            BERResponse frame = new BERResponse
            {
                RequestId = "1",
                Return = new BERReturn(),
                BiometricSample = new BERBiometricSample { Format = "f", Data = new byte[300] }
            };
            yield return new object[] { new XmlSocketReader(), Encoding.ASCII.GetBytes(MessageSerializer.Serialize(new DeviceCommandRequest { RequestId = "1", ForceCapture = new object() })) };
            yield return new object[] { new BERSocketReader(), frame.Serialize() };
            yield return new object[] { new BERSocketReader(), new BERRequest { RequestId = "1" }.Serialize() };
        }

        [Theory]
        [MemberData(nameof(Readers))]
        public void Reader_JoinsAMessageSplitOverReadsAndSplitsTwoInOneRead(BaseSocketReader reader, byte[] message)
        {
            // The buffer is four messages long, so it holds the largest read below of two messages
            // plus five bytes. For a message of n bytes that is 2n + 5, which fits in 4n once n is
            // at least 3.
            SocketState state = new SocketState(4 * message.Length);

            // One message in two reads, the first of them ending inside the header.
            Assert.Empty(Read(reader, state, message, 0, 1));
            // The single byte from the first read must be kept in state and joined with these
            // bytes into one whole message.
            List<byte[]> joined = Read(reader, state, message, 1, message.Length - 1);

            // Two messages and the start of a third in one read, the rest in the next.
            byte[] stream = new byte[3 * message.Length];
            for (int i = 0; i < 3; i++)
                Buffer.BlockCopy(message, 0, stream, i * message.Length, message.Length);
            // For n = 100 this read is 205 bytes: two whole messages come out, and the first 5
            // bytes of the third stay pending. The next read of 95 bytes completes the third.
            List<byte[]> two = Read(reader, state, stream, 0, 2 * message.Length + 5);
            List<byte[]> third = Read(reader, state, stream, 2 * message.Length + 5, message.Length - 5);

            Assert.Equal(message, Assert.Single(joined));
            Assert.Equal(2, two.Count);
            Assert.All(two, read => Assert.Equal(message, read));
            Assert.Equal(message, Assert.Single(third));
        }

        /// <summary>
        /// Copies the slice to the start of state.Buffer as a socket receive would, then parses
        /// count bytes. Any partial message lives in state between calls, so one state must be used
        /// for a whole stream.
        /// </summary>
        private static List<byte[]> Read(BaseSocketReader reader, SocketState state, byte[] bytes, int offset, int count)
        {
            Buffer.BlockCopy(bytes, offset, state.Buffer, 0, count);
            return reader.ParseRequest(count, state);
        }
    }
}
