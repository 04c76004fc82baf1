/*
 * Tests the socket servers from the client side. Each test builds a server on its own loopback
 * port and attaches handlers that record a short string per event. It starts the server through
 * Peer.StartServer and then drives it with Peer connections sending XML or BER messages. Results
 * are compared as sorted lists, and a later Assert.Empty checks that nothing extra was raised.
 * Message builds an outbound SocketMessage for the server's own Send calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketServer;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.Tests.Helpers;
using Xunit;

namespace Peltevel.Gov.OBBERIA.EC.Tests
{
    public class SocketServerTests
    {
        /// <summary>
        /// Upper bound for each wait on an event, so a missing event fails the test instead of
        /// hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public void DeviceManagerSocketServer_RaisesEachEventAndBroadcastsToApplicationsOnly()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            // A port list with a single entry, so the server has only 47111 to listen on.
            using (DeviceManagerSocketServer server = new DeviceManagerSocketServer(new List<int> { 47111 }))
            {
                // A handshake carries either a VDM part or an APP part. The handler records the
                // VDM name when that part is present and the app name otherwise.
                server.OnHandshakeEventRequest += (request, state) => events.Add("Handshake " + (request.Connect.VDM != null ? request.Connect.VDM.VDMName : request.Connect.APP.AppName));
                server.OnPingEventRequest += (request, state) => events.Add("Ping " + request.Ping.VDMName);
                server.OnDeviceArrivalEventRequest += (request, state) => events.Add("Arrival " + request.Arrival.DeviceURI);
                server.OnDeviceRemovalEventRequest += (request, state) => events.Add("Removal " + request.Removal.DeviceURI);
                server.OnRunningDevicesRequest += (request, state) => events.Add("RunningDevices " + request.RequestId);
                // The handlers are attached before the server starts, so every message sent below
                // already has a subscriber.
                Peer.StartServer(server);

                // Two connections on the same port. Only the handshake each one sends decides
                // whether the server treats it as a VDM or as an application.
                using (Peer vdm = Peer.Connect(47111, new XmlSocketReader()))
                using (Peer application = Peer.Connect(47111, new XmlSocketReader()))
                {
                    vdm.SendXml(new DeviceManagerEventRequest { RequestId = NewId(), Connect = new DeviceManagerEventRequestConnect { VDM = new DeviceManagerEventRequestConnectVDM { VDMName = "Test VDM" } } });
                    application.SendXml(new DeviceManagerEventRequest { RequestId = NewId(), Connect = new DeviceManagerEventRequestConnect { APP = new DeviceManagerEventRequestConnectAPP { AppName = "Test App" } } });
                    vdm.SendXml(new DeviceManagerEventRequest { RequestId = NewId(), Ping = new DeviceManagerEventRequestPing { VDMName = "Test VDM" } });
                    vdm.SendXml(new DeviceManagerEventRequest { RequestId = NewId(), Arrival = new DeviceManagerEventRequestArrival { DeviceURI = "127.0.0.1:5001" } });
                    vdm.SendXml(new DeviceManagerEventRequest { RequestId = NewId(), Removal = new DeviceManagerEventRequestRemoval { DeviceURI = "127.0.0.1:5001" } });
                    // A fixed id lets the expected string be written out in full. A
                    // ClientCommandRequest for running devices must raise OnRunningDevicesRequest
                    // on this server.
                    application.SendXml(new ClientCommandRequest { RequestId = "00000000-0000-0000-0000-000000000001", RunningDevicesInfo = new object() });

                    // The expected list is written in ordinal order to match Take's sort, for
                    // example "Arrival" before "Handshake".
                    Assert.Equal(
                        new[] { "Arrival 127.0.0.1:5001", "Handshake Test App", "Handshake Test VDM", "Ping Test VDM", "Removal 127.0.0.1:5001", "RunningDevices 00000000-0000-0000-0000-000000000001" },
                        Take(events, 6));
                    // WorkerSocketCollection is used through static calls. The VDM handshake
                    // registered "Test VDM", while the application's name must not count as a VDM.
                    Assert.True(WorkerSocketCollection.IsVDM("Test VDM"));
                    Assert.False(WorkerSocketCollection.IsVDM("Test App"));

                    // A broadcast that the application must receive.
                    server.SendToAllClients(Message(new DeviceManagerEventRequest { RequestId = NewId(), Removal = new DeviceManagerEventRequestRemoval { DeviceURI = "broadcast" } }));
                    // A targeted send to the socket registered under "Test VDM".
                    server.Send(Message(new DeviceManagerEventRequest { RequestId = NewId(), Removal = new DeviceManagerEventRequestRemoval { DeviceURI = "to the VDM" } }), WorkerSocketCollection.GetSocket("Test VDM"));

                    // The application's next message is the broadcast.
                    Assert.Equal("broadcast", application.Receive<DeviceManagerEventRequest>().Removal.DeviceURI);
                    // The VDM's first message is the targeted one, which shows that the broadcast
                    // skipped the VDM.
                    Assert.Equal("to the VDM", vdm.Receive<DeviceManagerEventRequest>().Removal.DeviceURI);
                }
            }
        }

        [Fact]
        public void XmlSocketServer_RaisesEachCommandAndTheReplyToItsOwnCaptureCompleteRequest()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            using (XmlSocketServer server = new XmlSocketServer(47112))
            {
                server.OnSubscriptionRequest += request => events.Add("Subscribe");
                server.OnStartCaptureRequest += request => events.Add("StartCapture " + request.StartCapture.BiometricPosition);
                server.OnForceCaptureRequest += request => events.Add("ForceCapture");
                server.OnStopCaptureRequest += request => events.Add("StopCapture");
                server.OnCaptureCompleteResponse += response => events.Add("CaptureComplete " + response.RequestId);
                Peer.StartServer(server);

                using (Peer client = Peer.Connect(47112, new XmlSocketReader()))
                {
                    // A reply to no request of the server's is not a capture-complete response.
                    client.SendXml(new DeviceEventResponse { RequestId = NewId(), Return = new DeviceEventResponseReturn() });
                    // Subscribe, StartCapture, ForceCapture and StopCapture each raise their own
                    // handler. The capture position is recorded by its enum name.
                    client.SendXml(new DeviceCommandRequest { RequestId = NewId(), Subscribe = new[] { new DeviceCommandRequestEvent { EventCategory = EventCategoryType.CaptureComplete } } });
                    client.SendXml(new DeviceCommandRequest { RequestId = NewId(), StartCapture = new DeviceCommandRequestStartCapture { BiometricPosition = BiometricPositionType.BP_IRIS_DOUBLE } });
                    client.SendXml(new DeviceCommandRequest { RequestId = NewId(), ForceCapture = new object() });
                    client.SendXml(new DeviceCommandRequest { RequestId = NewId(), StopCapture = new object() });
                    // The four events are sorted, so the arrival order does not matter.
                    Assert.Equal(new[] { "ForceCapture", "StartCapture BP_IRIS_DOUBLE", "StopCapture", "Subscribe" }, Take(events, 4));

                    string id = NewId();
                    DeviceEventRequest captureComplete = new DeviceEventRequest { RequestId = id, CaptureComplete = new DeviceEventRequestCaptureComplete { SampleURI = "127.0.0.1:5003" } };
                    // The server's own request, flagged IsRequest with the id as its
                    // CorrelationID. A later client reply carrying this id is matched against it.
                    server.Send(new SocketMessage { IsRequest = true, CorrelationID = id, MessageType = MessageType.CaptureCompleteEventRequest, Message = Peer.Xml(captureComplete) });
                    // The client must receive the request with its id intact.
                    Assert.Equal(id, client.Receive<DeviceEventRequest>().RequestId);
                    // Replies with the same RequestId, unlike the unmatched response sent at the
                    // start.
                    client.SendXml(new DeviceEventResponse { RequestId = id, Return = new DeviceEventResponseReturn() });

                    // Only this matched reply raises OnCaptureCompleteResponse, and it carries the
                    // request's id.
                    Assert.Equal(new[] { "CaptureComplete " + id }, Take(events, 1));
                    // Nothing is left in the collection, so the earlier unmatched
                    // DeviceEventResponse raised no event.
                    Assert.Empty(events);
                }
            }
        }

        [Fact]
        public void VideoAndSampleSocketServers_RaiseTheirEventForTheirOwnCodeOnly()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            // The video and sample servers run side by side on 47113 and 47114.
            using (VideoSocketServer video = new VideoSocketServer(47113))
            using (SampleSocketServer sample = new SampleSocketServer(47114))
            {
                video.OnFrameRequest += request => events.Add("Frame " + request.RequestId);
                sample.OnSampleRequest += request => events.Add("Sample " + request.RequestId);
                Peer.StartServer(video);
                Peer.StartServer(sample);

                using (Peer videoClient = Peer.Connect(47113, new BERSocketReader()))
                using (Peer sampleClient = Peer.Connect(47114, new BERSocketReader()))
                {
                    // Each client sends both request codes, interleaved across the two servers.
                    videoClient.Send(new BERRequest { RequestId = "video 1", RequestCode = BERRequestCode.GetSampleViewFrame }.Serialize());
                    sampleClient.Send(new BERRequest { RequestId = "sample 1", RequestCode = BERRequestCode.GetSampleFrame }.Serialize());
                    videoClient.Send(new BERRequest { RequestId = "video 2", RequestCode = BERRequestCode.GetSampleFrame }.Serialize());
                    sampleClient.Send(new BERRequest { RequestId = "sample 2", RequestCode = BERRequestCode.GetSampleViewFrame }.Serialize());

                    // Only GetSampleFrame on the video server ("video 2") and GetSampleViewFrame
                    // on the sample server ("sample 2") raise events. The other code sent to each
                    // server raises nothing.
                    Assert.Equal(new[] { "Frame video 2", "Sample sample 2" }, Take(events, 2));
                    Assert.Empty(events);
                }
            }
        }

        [Fact]
        public void Start_ListensOnTheNextPortWhenTheFirstIsBusy()
        {
            // Occupies 47115, so the first port in the server's list is taken.
            TcpListener busy = new TcpListener(IPAddress.Loopback, 47115);
            busy.Start();
            try
            {
                // The server tries 47115 first and must end up listening on 47116.
                using (DeviceManagerSocketServer server = new DeviceManagerSocketServer(new List<int> { 47115, 47116 }))
                {
                    Peer.StartServer(server);
                    // Connecting to 47116 is the whole check. The empty block only closes the
                    // connection again.
                    using (Peer client = Peer.Connect(47116, new XmlSocketReader()))
                    {
                    }
                }
            }
            finally
            {
                busy.Stop();
            }
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        private static SocketMessage Message(object message)
        {
            // The message is not flagged as a request and carries no correlation id.
            return new SocketMessage { IsRequest = false, Message = Peer.Xml(message) };
        }

        /// <summary>
        /// The next count events, sorted, since the server handles each message on a pool thread.
        /// </summary>
        private static string[] Take(BlockingCollection<string> events, int count)
        {
            List<string> taken = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string item;
                // On a timeout, the failure message lists the events that did arrive.
                Assert.True(events.TryTake(out item, Wait), "Only " + string.Join(", ", taken) + " came");
                taken.Add(item);
            }
            // The ordinal sort gives an order that does not depend on culture, matching the
            // expected arrays.
            taken.Sort(StringComparer.Ordinal);
            return taken.ToArray();
        }
    }
}
