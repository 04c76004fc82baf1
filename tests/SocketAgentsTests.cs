/*
 * Tests the client-side socket agents against peers that the test plays itself. Each test opens a
 * TcpListener on a fixed loopback port, lets the agent send first, accepts the connection through
 * Peer, and answers with XML or BER messages. Agent events may arrive on other threads, so each
 * handler only adds a string or frame to a BlockingCollection. The test then drains that
 * collection with a ten-second timeout. Request wraps a serialized message in a SocketMessage that
 * carries its correlation id and message type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketAgents;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.Tests.Helpers;
using Xunit;

namespace Peltevel.Gov.OBBERIA.EC.Tests
{
    public class SocketAgentsTests
    {
        /// <summary>
        /// Upper bound for each wait on an event, so a missing event fails the test after ten
        /// seconds instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public void DeviceManagerSocketAgent_ProbesPastARefusedPortAndRaisesRepliesAndForwardedArrivals()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            // Only 47121 listens. 47120, first in the agent's port list, is left unbound, so the
            // agent has to get past a refused connection there and reach the next port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 47121);
            listener.Start();
            try
            {
                using (DeviceManagerSocketAgent agent = new DeviceManagerSocketAgent("127.0.0.1", new List<int> { 47120, 47121 }))
                {
                    // Each handler records the event kind together with one field from the
                    // message, so a single string check shows both which event fired and what it
                    // carried.
                    agent.OnHandshakeEventResponse += response => events.Add("Handshake " + response.ConnectResponse.HeartBeat);
                    agent.OnPingEventResponse += response => events.Add("Ping " + response.RequestId);
                    agent.OnDeviceArrivalEventRequest += request => events.Add("Arrival " + request.Arrival.DeviceURI);

                    DeviceManagerEventRequest handshake = new DeviceManagerEventRequest { RequestId = NewId(), Connect = new DeviceManagerEventRequestConnect { APP = new DeviceManagerEventRequestConnectAPP { AppName = "Test App" } } };
                    // The request goes out before Accept. The connection waits in the listener's
                    // backlog, and its bytes are read once Peer accepts it.
                    agent.SendRequest(Request(handshake, handshake.RequestId, MessageType.HandshakeRequest));
                    using (Peer deviceManager = Peer.Accept(listener, new XmlSocketReader()))
                    {
                        // The peer must receive the handshake with its request id unchanged.
                        Assert.Equal(handshake.RequestId, deviceManager.Receive<DeviceManagerEventRequest>().RequestId);
                        // HeartBeat 7 must come back through the raised handshake response, which
                        // gives the expected string "Handshake 7".
                        deviceManager.SendXml(new DeviceManagerEventResponse { RequestId = handshake.RequestId, ConnectResponse = new DeviceManagerEventResponseConnectResponse { HeartBeat = 7 } });
                        Assert.Equal("Handshake 7", Take(events));

                        // A ping reply has no content of its own: it is typed by its request id.
                        DeviceManagerEventRequest ping = new DeviceManagerEventRequest { RequestId = NewId(), Ping = new DeviceManagerEventRequestPing() };
                        agent.SendRequest(Request(ping, ping.RequestId, MessageType.PingRequest));
                        // Reads and discards the ping request, because only the reply to it is
                        // under test.
                        deviceManager.Receive();
                        deviceManager.SendXml(new DeviceManagerEventResponse { RequestId = ping.RequestId, Return = new DeviceManagerEventResponseReturn() });
                        Assert.Equal("Ping " + ping.RequestId, Take(events));

                        // An unsolicited request from the device-manager side, not a reply to
                        // anything. The agent must still raise it through
                        // OnDeviceArrivalEventRequest.
                        deviceManager.SendXml(new DeviceManagerEventRequest { RequestId = NewId(), Arrival = new DeviceManagerEventRequestArrival { DeviceURI = "127.0.0.1:5001" } });
                        Assert.Equal("Arrival 127.0.0.1:5001", Take(events));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void SendRequest_ThrowsWhenTheSendFailsWithNoServerOrLater()
        {
            string id = NewId();
            // Nothing listens on 47122, so this send cannot reach a peer.
            using (XmlSocketAgent agent = new XmlSocketAgent("127.0.0.1", 47122))
            {
                // The failed send must surface as a SocketAgentException rather than a raw socket
                // error.
                Assert.Throws<SocketAgentException>(() => agent.SendRequest(Request(new DeviceCommandRequest { RequestId = id, ForceCapture = new object() }, id, MessageType.ForceCaptureRequest)));
            }
            // A failed send must leave no entry for its id in the correlation table.
            Assert.False(CorrelationIDDictionary.Contains(id));

            // The server reads nothing and resets each connection while a send is under way.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 47125);
            listener.Start();
            // Accepts exactly five connections, one for each send below. If the agent did not open
            // a new connection after a failed send, AcceptSocket would block and server.Join would
            // never return.
            Thread server = new Thread(() =>
            {
                for (int i = 0; i < 5; i++)
                {
                    Socket socket = listener.AcceptSocket();
                    // Holds the connection for 200 ms without reading anything, so the large send
                    // below is still in progress.
                    Thread.Sleep(200);
                    // Linger enabled with a zero timeout makes Close reset the connection with RST
                    // instead of ending it gracefully.
                    socket.LingerState = new LingerOption(true, 0);
                    socket.Close();
                }
            });
            server.Start();
            int failed = 0;
            using (XmlSocketAgent agent = new XmlSocketAgent("127.0.0.1", 47125))
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        // 1 << 25 is 33,554,432 bytes, far more than an unread connection can
                        // absorb within 200 ms. The send is therefore still under way when the
                        // reset lands.
                        agent.SendRequest(new SocketMessage { MessageType = MessageType.Monitor, Message = new byte[1 << 25] });
                    }
                    catch (SocketAgentException)
                    {
                        failed++;
                    }
                }
            }
            // Joins the server thread before stopping the listener, so every accept has completed
            // first.
            server.Join();
            listener.Stop();
            // All five attempts must fail. A send that returned normally would mean the reset went
            // unreported to the caller.
            Assert.Equal(5, failed);
        }

        [Fact]
        public void VideoSocketAgent_RaisesOneFrameForAResponseSplitOverReads()
        {
            BlockingCollection<BERResponse> frames = new BlockingCollection<BERResponse>();
            byte[] data = new byte[100000];
            // The fixed seed gives the same 100,000-byte payload on every run.
            new Random(2).NextBytes(data);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 47123);
            listener.Start();
            try
            {
                using (VideoSocketAgent agent = new VideoSocketAgent("127.0.0.1", 47123))
                {
                    // frames.Add is subscribed directly, so each raised response goes into the
                    // collection as it is.
                    agent.OnVideoFrameResponse += frames.Add;
                    // A raw serialized BER request with neither a correlation id nor a message
                    // type set.
                    agent.SendRequest(new SocketMessage { Message = new BERRequest { RequestId = "frame 1", RequestCode = BERRequestCode.GetSampleFrame }.Serialize() });
                    using (Peer device = Peer.Accept(listener, new BERSocketReader()))
                    {
                        BERRequest request = new BERRequest();
                        // The device side's BER reader must yield one whole request that parses.
                        Assert.True(request.Deserialize(device.Receive()));
                        byte[] response = new BERResponse
                        {
                            RequestId = request.RequestId,
                            Return = new BERReturn { ReturnValue = ReturnValueCode.Success },
                            BiometricSample = new BERBiometricSample { Format = "ISO_IEC_19794_6_2005", Data = data }
                        }.Serialize();
                        // Sends only the first 3 bytes, then pauses 300 ms, so the agent sees an
                        // incomplete response. It must wait for the remaining bytes before raising
                        // anything.
                        device.Send(response[..3]);
                        Thread.Sleep(300);
                        device.Send(response[3..]);

                        BERResponse frame;
                        Assert.True(frames.TryTake(out frame, Wait));
                        Assert.Equal("frame 1", frame.RequestId);
                        // The reassembled frame must carry the full 100,000-byte payload intact.
                        Assert.Equal(data, frame.BiometricSample.Data);
                        // No second frame may arrive within 500 ms, because the two writes form
                        // one response, not two.
                        Assert.False(frames.TryTake(out frame, TimeSpan.FromMilliseconds(500)));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void XmlSocketAgent_RaisesCommandRepliesAndTheCaptureCompleteEvent()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 47124);
            listener.Start();
            try
            {
                using (XmlSocketAgent agent = new XmlSocketAgent("127.0.0.1", 47124))
                {
                    // Return.Value is an enum, so a successful subscribe is recorded as "Subscribe
                    // Success".
                    agent.OnSubscriptionResponse += response => events.Add("Subscribe " + response.Return.Value);
                    agent.OnCaptureCompleteEventRequest += request => events.Add("CaptureComplete " + request.CaptureComplete.SampleURI);

                    string id = NewId();
                    // Subscribing to an empty event list is enough to get a command reply back.
                    agent.SendRequest(Request(new DeviceCommandRequest { RequestId = id, Subscribe = new DeviceCommandRequestEvent[0] }, id, MessageType.EventSubscriptionRequest));
                    using (Peer device = Peer.Accept(listener, new XmlSocketReader()))
                    {
                        // Discards the subscribe request, because only its reply is checked.
                        device.Receive();
                        device.SendXml(new DeviceCommandResponse { RequestId = id, Return = new DeviceCommandResponseReturn { Value = ReturnValueCode.Success } });
                        Assert.Equal("Subscribe Success", Take(events));

                        // An event the device pushes without being asked. It must reach the agent
                        // as OnCaptureCompleteEventRequest.
                        device.SendXml(new DeviceEventRequest { RequestId = NewId(), CaptureComplete = new DeviceEventRequestCaptureComplete { SampleURI = "127.0.0.1:5003" } });
                        Assert.Equal("CaptureComplete 127.0.0.1:5003", Take(events));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Returns a fresh GUID string, so request ids never repeat between messages or between
        /// tests.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        private static SocketMessage Request(object message, string id, MessageType messageType)
        {
            // Marks the message as a request and uses the id as its CorrelationID. Peer.Xml
            // supplies the serialized bytes.
            return new SocketMessage { IsRequest = true, CorrelationID = id, MessageType = messageType, Message = Peer.Xml(message) };
        }

        private static string Take(BlockingCollection<string> events)
        {
            string item;
            // Fails the test if no event arrives within Wait.
            Assert.True(events.TryTake(out item, Wait));
            return item;
        }
    }
}
