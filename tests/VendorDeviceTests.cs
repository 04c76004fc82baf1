/*
 * Tests the iris side of the vendor device manager at two levels. PridaVan4G's record builders are
 * checked byte by byte, with offsets read through BigEndian and derived from the three length
 * constants. IrisGrabber's choice of eye for a start-capture request is checked as a table. The
 * IrisDevice tests run the VDM as a separate process through VdmProcess and play the device
 * manager on its first port. They drive the command port with XML and fetch preview and sample
 * records over BER from the next two ports.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.Tests.Helpers;
using Peltevel.Gov.OBBERIA.EC.VendorDeviceManager;
using Xunit;

namespace Peltevel.Gov.OBBERIA.EC.Tests
{
    public class VendorDeviceTests
    {
        /// <summary>
        /// Number of bytes before the first eye block. The eye block's subtype byte sits at exactly
        /// this offset.
        /// </summary>
        private const int RecordHeaderLength = 45;
        /// <summary>
        /// Per-eye bytes ahead of the image data, 3 plus 11. One eye's image therefore starts at 45
        /// + 14 = 59.
        /// </summary>
        private const int EyeHeadersLength = 3 + 11;
        /// <summary>
        /// One 640 x 480 image at one byte per pixel, which is 307,200 bytes.
        /// </summary>
        private const int ImageLength = 640 * 480;

        [Fact]
        public void GetIrisISO_WritesABigEndianRecordOfOneEye()
        {
            // Pixel i holds i mod 256, so any shift or truncation of the copied image shows up in
            // the final comparison.
            byte[] image = Enumerable.Range(0, ImageLength).Select(i => (byte)i).ToArray();

            // Builds a record of a single eye.
            byte[] record = new PridaVan4G().GetIrisISO(0x1234, 1, image, 1, 80, 3, 5);

            // 45 + 14 + 307,200 = 307,259 bytes: the record header, one eye's headers and one
            // image.
            Assert.Equal(307259, record.Length);
            // The record opens with an 8-byte ASCII tag. The 4 big-endian bytes after it hold the
            // total length, which equals the array length.
            Assert.Equal("IIR\0010\0", Encoding.ASCII.GetString(record, 0, 8));
            Assert.Equal(307259, BigEndian(record, 8, 4));
            // The first argument is stored as a 2-byte field at offset 12.
            Assert.Equal(0x1234, BigEndian(record, 12, 2));
            // Byte 14 holds the number of eyes: 1 here, 2 in the dual record.
            Assert.Equal(1, record[14]);
            // The header-length field must agree with RecordHeaderLength.
            Assert.Equal(45, BigEndian(record, 15, 2));
            // Image width and height follow as 2-byte big-endian fields.
            Assert.Equal(640, BigEndian(record, 23, 2));
            Assert.Equal(480, BigEndian(record, 25, 2));
            // The text at 29 is "D" followed by 4660, the decimal value of the 0x1234 passed in.
            Assert.Equal("D4660", Encoding.ASCII.GetString(record, 29, 5));
            // WhichEye 1 is the right eye: subtype 1, then its image header.
            Assert.Equal(1, record[RecordHeaderLength]);
            Assert.Equal(1, BigEndian(record, RecordHeaderLength + 1, 2));
            // The last three arguments, 80, 3 and 5, land at eye-block offsets 5, 6 and 8.
            Assert.Equal(80, record[RecordHeaderLength + 5]);
            Assert.Equal(3, BigEndian(record, RecordHeaderLength + 6, 2));
            Assert.Equal(5, BigEndian(record, RecordHeaderLength + 8, 2));
            // The image length is a 4-byte field at offset 10, and the image itself starts at
            // offset 14.
            Assert.Equal(ImageLength, BigEndian(record, RecordHeaderLength + 10, 4));
            Assert.Equal(image, record[(RecordHeaderLength + EyeHeadersLength)..]);
        }

        [Fact]
        public void GetIrisISODual_WritesTheLeftEyeBlockBeforeTheRight()
        {
            // Constant fills of 1 and 2 tell the two eye images apart.
            byte[] left = Enumerable.Repeat((byte)1, ImageLength).ToArray();
            byte[] right = Enumerable.Repeat((byte)2, ImageLength).ToArray();

            // Builds a dual record from both images, with 81 and 79 as the per-eye values at
            // offset 5.
            byte[] record = new PridaVan4G().GetIrisISODual(7, 2, left, right, 81, 79, 0, 0);

            // Offset of the second eye block: 45 + 14 + 307,200 = 307,259.
            int second = RecordHeaderLength + EyeHeadersLength + ImageLength;
            // 45 + 2 x (14 + 307,200) = 614,473: one record header followed by two eye blocks.
            Assert.Equal(614473, record.Length);
            Assert.Equal(614473, BigEndian(record, 8, 4));
            Assert.Equal(2, record[14]);
            // The first block has subtype 2 and carries the 81. Since subtype 1 is the right eye
            // in the one-eye test, this first block is the left one.
            Assert.Equal(2, record[RecordHeaderLength]);
            Assert.Equal(81, record[RecordHeaderLength + 5]);
            Assert.Equal(left, record[(RecordHeaderLength + EyeHeadersLength)..second]);
            // The second block has subtype 1 and carries the 79 and the right image.
            Assert.Equal(1, record[second]);
            Assert.Equal(79, record[second + 5]);
            Assert.Equal(right, record[(second + EyeHeadersLength)..]);
        }

        /// <summary>
        /// Each row gives the requested position, the single missing eye or none, and the position
        /// that must be captured.
        /// </summary>
        [Theory]
        [InlineData(BiometricPositionType.BP_IRIS_LEFT, null, BiometricPositionType.BP_IRIS_LEFT)]
        [InlineData(BiometricPositionType.BP_IRIS_DOUBLE, BiometricPositionType.BP_IRIS_LEFT, BiometricPositionType.BP_IRIS_RIGHT)]
        [InlineData(BiometricPositionType.BP_IRIS_DOUBLE, BiometricPositionType.BP_IRIS_RIGHT, BiometricPositionType.BP_IRIS_LEFT)]
        [InlineData(BiometricPositionType.BP_IRIS_RIGHT, BiometricPositionType.BP_IRIS_LEFT, BiometricPositionType.BP_IRIS_RIGHT)]
        public void GetRequestBiometricPosition_CapturesTheOtherEyeOfADoubleRequestWithOneMissing(BiometricPositionType requested, BiometricPositionType? missing, BiometricPositionType expected)
        {
            DeviceCommandRequest request = new DeviceCommandRequest { StartCapture = new DeviceCommandRequestStartCapture { BiometricPosition = requested } };
            // MissingBiometrics is set only when the row names a missing eye.
            if (missing.HasValue)
                request.StartCapture.MissingBiometrics = new[] { new DeviceCommandRequestStartCaptureMissingBiometric { BiometricPosition = missing.Value } };

            // A double request with one eye missing narrows to the other eye. A single-eye request
            // keeps its own eye even when another eye is listed as missing.
            Assert.Equal(expected, IrisGrabber.GetRequestBiometricPosition(request));
        }

        [Fact]
        public void IrisDevice_ServesCommandsFramesAndTheSampleOfACapture()
        {
            // Types of the messages the VDM sent to the device manager. The answering thread fills
            // it, and it is checked after shutdown.
            ConcurrentQueue<MessageType> toDeviceManager = new ConcurrentQueue<MessageType>();
            // Device-manager port 47150 and command port 47151. The video and sample ports used
            // below are the next two, 47152 and 47153.
            using (VdmProcess vdm = new VdmProcess(47150, 47151))
            using (Peer deviceManager = VdmProcess.AcceptDeviceManagerConnection(47150))
            {
                // Answers every message from the VDM with Answer(message, 10) and records its
                // type. The loop ends when ReceiveXml returns null as the connection closes on
                // shutdown.
                Thread answering = new Thread(() =>
                {
                    string message;
                    while ((message = deviceManager.ReceiveXml()) != null)
                    {
                        toDeviceManager.Enqueue(MessageUtility.GetXmlMessageType(message));
                        deviceManager.SendXml(VdmProcess.Answer(message, 10));
                    }
                });
                answering.Start();

                // The camera is there, but the licence refuses it: no arrival is sent.
                vdm.WaitForLog("Unauthorised device");
                using (Peer client = Peer.Connect(47151, new XmlSocketReader()))
                {
                    // Before any capture, force and stop are refused as not ready, yet subscribe
                    // still succeeds.
                    Assert.Equal(FailureReasonCode.DeviceNotReadyForCapture, Command(client, new DeviceCommandRequest { ForceCapture = new object() }).Return.FailureReason);
                    Assert.Equal(FailureReasonCode.DeviceNotReadyForCapture, Command(client, new DeviceCommandRequest { StopCapture = new object() }).Return.FailureReason);
                    Assert.Equal(ReturnValueCode.Success, Command(client, new DeviceCommandRequest { Subscribe = new DeviceCommandRequestEvent[0] }).Return.Value);

                    // A double capture must start and report where its video can be fetched.
                    DeviceCommandResponse started = Command(client, StartCapture(BiometricPositionType.BP_IRIS_DOUBLE));
                    Assert.Equal(ReturnValueCode.Success, started.Return.Value);
                    // The video URI names the port after the command port.
                    Assert.Equal("127.0.0.1:47152", started.Video.VideoURI);
                    // A second start while a capture is running must fail.
                    Assert.Equal(FailureReasonCode.FailedToStartCaptureSequence, Command(client, StartCapture(BiometricPositionType.BP_IRIS_LEFT)).Return.FailureReason);

                    // During the capture the video port serves the preview as an iris record.
                    Thread.Sleep(500);
                    // The half-second wait gives the capture time to produce a preview. Even
                    // during a double capture, the preview is a one-eye record of 307,259 bytes.
                    BERResponse frame = Fetch(47152, BERRequestCode.GetSampleFrame);
                    Assert.Equal(ReturnValueCode.Success, frame.Return.ReturnValue);
                    Assert.Equal(307259, frame.BiometricSample.Data.Length);

                    // Force capture completes it: the event names the sample port, which serves both eyes.
                    client.SendXml(new DeviceCommandRequest { RequestId = Guid.NewGuid().ToString(), ForceCapture = new object() });
                    // The command reply and the capture-complete event can arrive in either order.
                    // Both are read and then told apart by their root element.
                    string[] replies = { client.ReceiveXml(), client.ReceiveXml() };
                    // Single also asserts that exactly one of the two replies has each kind.
                    DeviceCommandResponse forced = MessageSerializer.Deserialize<DeviceCommandResponse>(replies.Single(reply => reply.Contains("<DeviceCommandResponse")));
                    DeviceEventRequest completed = MessageSerializer.Deserialize<DeviceEventRequest>(replies.Single(reply => reply.Contains("<DeviceEventRequest")));
                    Assert.Equal(ReturnValueCode.Success, forced.Return.Value);
                    Assert.Equal("127.0.0.1:47153", completed.CaptureComplete.SampleURI);
                    // The sample URI names the port two above the command port, and the sample is
                    // fetched from there.
                    BERResponse sample = Fetch(47153, BERRequestCode.GetSampleViewFrame);
                    // 614,473 bytes is a dual record, one block per eye.
                    Assert.Equal(614473, sample.BiometricSample.Data.Length);
                    Assert.Equal("IIR", Encoding.ASCII.GetString(sample.BiometricSample.Data, 0, 3));
                    // Acknowledges the capture-complete event by its request id.
                    client.SendXml(new DeviceEventResponse { RequestId = completed.RequestId, Return = new DeviceEventResponseReturn() });

                    // A capture of one eye completes on its own, after the camera has tracked the eye.
                    Assert.Equal(ReturnValueCode.Success, Command(client, StartCapture(BiometricPositionType.BP_IRIS_LEFT)).Return.Value);
                    // No force is sent here, so this event comes from the capture completing on
                    // its own.
                    completed = client.Receive<DeviceEventRequest>();
                    // A one-eye capture yields a one-eye record of 307,259 bytes.
                    Assert.Equal(307259, Fetch(47153, BERRequestCode.GetSampleViewFrame).BiometricSample.Data.Length);
                    client.SendXml(new DeviceEventResponse { RequestId = completed.RequestId, Return = new DeviceEventResponseReturn() });

                    // Stop ends a running capture.
                    Assert.Equal(ReturnValueCode.Success, Command(client, StartCapture(BiometricPositionType.BP_IRIS_LEFT)).Return.Value);
                    // Stop succeeds while a capture is running.
                    Assert.Equal(ReturnValueCode.Success, Command(client, new DeviceCommandRequest { StopCapture = new object() }).Return.Value);
                    // After the stop there is nothing left to force.
                    Assert.Equal(FailureReasonCode.DeviceNotReadyForCapture, Command(client, new DeviceCommandRequest { ForceCapture = new object() }).Return.FailureReason);
                }

                // Shuts the VDM down, which closes its device-manager connection and ends the
                // answering loop.
                vdm.Terminate();
                Assert.True(vdm.WaitForExit(15000));
                // Joins the answering thread so toDeviceManager is complete before the checks.
                answering.Join();
                // The refused licence kept any arrival from being sent, while the handshake still
                // went out.
                Assert.DoesNotContain(MessageType.DeviceArrivalRequest, toDeviceManager);
                Assert.Contains(MessageType.HandshakeRequest, toDeviceManager);
            }
        }

        [Fact]
        public void IrisDevice_RefusesEveryCaptureThatTheCameraCouldNotStart()
        {
            // The third constructor argument is false. The log line waited on below shows that
            // camera initialization then fails.
            using (VdmProcess vdm = new VdmProcess(47160, 47161, false))
            using (Peer deviceManager = VdmProcess.AcceptDeviceManagerConnection(47160))
            {
                // Answers only the first message, the handshake.
                deviceManager.SendXml(VdmProcess.Answer(deviceManager.ReceiveXml(), 10));
                // Waits until the VDM logs the failed initialization before sending commands.
                vdm.WaitForLog("IrisDeviceObject.InitializeDevice(): Exception");
                using (Peer client = Peer.Connect(47161, new XmlSocketReader()))
                {
                    // Two starts in a row both fail, so every attempt is refused, not just the
                    // first.
                    Assert.Equal(FailureReasonCode.UnidentifiedFailure, Command(client, StartCapture(BiometricPositionType.BP_IRIS_LEFT)).Return.FailureReason);
                    Assert.Equal(FailureReasonCode.UnidentifiedFailure, Command(client, StartCapture(BiometricPositionType.BP_IRIS_LEFT)).Return.FailureReason);
                    // Since no capture ever started, stop reports the device as not ready.
                    Assert.Equal(FailureReasonCode.DeviceNotReadyForCapture, Command(client, new DeviceCommandRequest { StopCapture = new object() }).Return.FailureReason);
                }

                vdm.Terminate();
                Assert.True(vdm.WaitForExit(15000));
            }
        }

        private static DeviceCommandRequest StartCapture(BiometricPositionType position)
        {
            return new DeviceCommandRequest { StartCapture = new DeviceCommandRequestStartCapture { BiometricPosition = position } };
        }

        private static DeviceCommandResponse Command(Peer client, DeviceCommandRequest request)
        {
            // Overwrites any id already on the request with a fresh GUID.
            request.RequestId = Guid.NewGuid().ToString();
            client.SendXml(request);
            // The response must echo that id, which ties it to this request.
            DeviceCommandResponse response = client.Receive<DeviceCommandResponse>();
            Assert.Equal(request.RequestId, response.RequestId);
            return response;
        }

        private static BERResponse Fetch(int port, BERRequestCode requestCode)
        {
            // Opens a new BER connection for each fetch and closes it afterwards.
            using (Peer peer = Peer.Connect(port, new BERSocketReader()))
            {
                // Uses the request code's name as the request id, and the reply must echo it.
                peer.Send(new BERRequest { RequestId = requestCode.ToString(), RequestCode = requestCode }.Serialize());
                BERResponse response = new BERResponse();
                Assert.True(response.Deserialize(peer.Receive()));
                Assert.Equal(requestCode.ToString(), response.RequestId);
                return response;
            }
        }

        /// <summary>
        /// Reads length bytes from offset as one unsigned big-endian number. For example, 0x02 then
        /// 0x80 gives 2, then (2 &lt;&lt; 8) | 0x80 = 640. With length 4, the result stays a
        /// positive int only while the first byte is below 0x80.
        /// </summary>
        private static int BigEndian(byte[] bytes, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
                value = (value << 8) | bytes[offset + i];
            return value;
        }
    }
}
