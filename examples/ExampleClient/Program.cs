// Example of the SocketAgents library: an application that asks the device manager for the
// running devices, then captures an iris with the device at the given URI and saves the sample.
// Usage: ExampleClient <DM address> <device URI, host:port of its XML port>
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketAgents;

public static class Program
{
    public static void Main(string[] args)
    {
        string dmAddress = args[0];
        string[] device = args[1].Split(':');

        // The device manager: handshake as an application, then ask for the running devices.
        DeviceManagerSocketAgent dmAgent = new DeviceManagerSocketAgent(dmAddress, Enumerable.Range(4401, 10).ToList());
        // One AutoResetEvent serves both device manager replies. Each handler sets it and each
        // WaitOne consumes the signal, so the running devices request goes out only after the
        // handshake answer or after 10 seconds.
        AutoResetEvent dmReplied = new AutoResetEvent(false);
        dmAgent.OnHandshakeEventResponse += response => dmReplied.Set();
        dmAgent.OnRunningDevicesInfoResponse += response =>
        {
            // A reply without the list counts as zero devices instead of throwing.
            ClientCommandResponseArrival[] devices = response.RunningDevicesInfo ?? new ClientCommandResponseArrival[0];
            Console.WriteLine("Running devices: " + devices.Length);
            foreach (ClientCommandResponseArrival arrival in devices)
                Console.WriteLine("  " + arrival.DeviceURI + " " + arrival.Modality + " " + arrival.DeviceMake + " " + arrival.DeviceModel + " " + arrival.SerialNumber);
            dmReplied.Set();
        };
        DeviceManagerEventRequest handshake = new DeviceManagerEventRequest()
        {
            RequestId = Guid.NewGuid().ToString(),
            Connect = new DeviceManagerEventRequestConnect() { APIVersion = "5.0.0.0", APP = new DeviceManagerEventRequestConnectAPP() { AppName = "Example client", AppVersion = "1.0.0.0", Vendor = "Example Devices Ltd" } }
        };
        Send(dmAgent, handshake, handshake.RequestId, MessageType.HandshakeRequest);
        // The result of WaitOne is not checked, so after 10 seconds without a reply the program
        // carries on anyway.
        dmReplied.WaitOne(10000);
        // The empty object only makes the RunningDevicesInfo element present, and that element is
        // what types this as a running devices request.
        ClientCommandRequest runningDevices = new ClientCommandRequest() { RequestId = Guid.NewGuid().ToString(), RunningDevicesInfo = new object() };
        Send(dmAgent, runningDevices, runningDevices.RequestId, MessageType.ClientRunningDevicesInfoRequest);
        dmReplied.WaitOne(10000);

        // The device: subscribe, start a capture, read frames until the capture is complete.
        XmlSocketAgent xmlAgent = new XmlSocketAgent(device[0], int.Parse(device[1]));
        // The subscribe and start capture replies share commandReplied in the same way.
        // sampleSaved stays set once the capture complete handler has run, so a late wait on it
        // still returns.
        AutoResetEvent commandReplied = new AutoResetEvent(false);
        ManualResetEvent sampleSaved = new ManualResetEvent(false);
        string videoUri = null;
        xmlAgent.OnSubscriptionResponse += response => { Console.WriteLine("Subscribe: " + response.Return.Value); commandReplied.Set(); };
        xmlAgent.OnStartCaptureResponse += response =>
        {
            Console.WriteLine("Start capture: " + response.Return.Value + " " + response.Return.FailureReason);
            // videoUri stays null when the device gives no video, and the frame reading below is
            // then skipped.
            videoUri = response.Video != null ? response.Video.VideoURI : null;
            commandReplied.Set();
        };
        xmlAgent.OnCaptureCompleteEventRequest += eventRequest =>
        {
            // Fetch the sample first: the device empties it once the event is answered.
            string[] sampleUri = eventRequest.CaptureComplete.SampleURI.Split(':');
            // The sample URI is split into host and port just as the device URI is.
            SampleSocketAgent sampleAgent = new SampleSocketAgent(sampleUri[0], int.Parse(sampleUri[1]));
            ManualResetEvent sampleReceived = new ManualResetEvent(false);
            sampleAgent.OnSampleResponse += response =>
            {
                // The sample is written to sample.iso in the working folder, replacing any earlier
                // file.
                File.WriteAllBytes("sample.iso", response.BiometricSample.Data);
                Console.WriteLine("Sample: " + response.Return.ReturnValue + ", " + response.BiometricSample.Data.Length + " bytes of " + response.BiometricSample.Format + " written to sample.iso");
                sampleReceived.Set();
            };
            // A BER request carries its own RequestId inside its bytes, and SendBER sends it with
            // IsRequest false, unlike the XML requests.
            SendBER(sampleAgent, BERRequestCode.GetSampleViewFrame, MessageType.GetSampleRequest);
            sampleReceived.WaitOne(10000);
            // The agent disconnects after the wait whether or not a sample came within 10 seconds.
            sampleAgent.Disconnect();

            // The answer reuses the event's RequestId, which is what ties a reply to its request.
            DeviceEventResponse eventResponse = new DeviceEventResponse()
            {
                RequestId = eventRequest.RequestId,
                Return = new DeviceEventResponseReturn() { Value = ReturnValueCode.Success, FailureReason = FailureReasonCode.NoError }
            };
            xmlAgent.SendRequest(new SocketMessage() { IsRequest = false, CorrelationID = eventResponse.RequestId, MessageType = MessageType.CaptureCompleteEventResponse, Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(eventResponse)) });
            // sampleSaved is set even when no sample arrived, so the main thread never waits the
            // full 30 seconds after the event is answered.
            sampleSaved.Set();
        };

        // Only CaptureComplete is subscribed, so the device sends this client no other event
        // categories.
        DeviceCommandRequest subscribe = new DeviceCommandRequest() { RequestId = Guid.NewGuid().ToString(), Subscribe = new[] { new DeviceCommandRequestEvent() { EventCategory = EventCategoryType.CaptureComplete } } };
        Send(xmlAgent, subscribe, subscribe.RequestId, MessageType.EventSubscriptionRequest);
        commandReplied.WaitOne(10000);
        DeviceCommandRequest startCapture = new DeviceCommandRequest() { RequestId = Guid.NewGuid().ToString(), StartCapture = new DeviceCommandRequestStartCapture() { BiometricPosition = BiometricPositionType.BP_IRIS_LEFT } };
        Send(xmlAgent, startCapture, startCapture.RequestId, MessageType.StartCaptureRequest);
        commandReplied.WaitOne(10000);

        // Without a video URI, the frame loop and the wait for the sample are both skipped, and
        // the program disconnects right away.
        if (videoUri != null)
        {
            string[] video = videoUri.Split(':');
            VideoSocketAgent videoAgent = new VideoSocketAgent(video[0], int.Parse(video[1]));
            // A frame with no data prints as 0 bytes instead of throwing.
            videoAgent.OnVideoFrameResponse += response => Console.WriteLine("Frame: " + response.Return.ReturnValue + ", " + (response.BiometricSample.Data ?? new byte[0]).Length + " bytes");
            // Three frame requests go out 500 ms apart. Their answers arrive through
            // OnVideoFrameResponse, and the last sleep gives the third one time to come in before
            // the disconnect.
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(500);
                SendBER(videoAgent, BERRequestCode.GetSampleFrame, MessageType.GetFrameRequest);
            }
            Thread.Sleep(500);
            videoAgent.Disconnect();
            // This waits up to 30 seconds for the capture complete handler to save the sample and
            // answer the event.
            sampleSaved.WaitOne(30000);
        }

        xmlAgent.Disconnect();
        dmAgent.Disconnect();
    }

    /// <summary>
    /// The request is serialized to XML, encoded as ASCII and sent with its RequestId as the
    /// correlation id.
    /// </summary>
    private static void Send(BaseSocketAgent agent, object request, string requestId, MessageType messageType)
    {
        agent.SendRequest(new SocketMessage() { IsRequest = true, CorrelationID = requestId, MessageType = messageType, Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(request)) });
    }

    /// <summary>
    /// Each BER request gets a fresh Guid as its RequestId, which is also used as the correlation
    /// id.
    /// </summary>
    private static void SendBER(BaseSocketAgent agent, BERRequestCode requestCode, MessageType messageType)
    {
        BERRequest request = new BERRequest() { RequestId = Guid.NewGuid().ToString(), RequestCode = requestCode };
        agent.SendRequest(new SocketMessage() { IsRequest = false, CorrelationID = request.RequestId, MessageType = messageType, Message = request.Serialize() });
    }
}
