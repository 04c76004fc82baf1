using System.Diagnostics;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Tests.Helpers;
using Xunit;

namespace Peltevel.Gov.OBBERIA.EC.Tests
{
    public class VDMManagerTests
    {
        [Fact]
        public void VDM_HandshakesPingsAtTheHeartbeatHandshakesAgainWhenPingsOrTheHandshakeGoUnansweredAndClosesOnShutdown()
        {
            using (VdmProcess vdm = new VdmProcess(47140, 47141))
            using (Peer deviceManager = VdmProcess.AcceptDeviceManagerConnection(47140))
            {
                string handshake = deviceManager.ReceiveXml();
                Assert.Equal(MessageType.HandshakeRequest, MessageUtility.GetXmlMessageType(handshake));
                deviceManager.SendXml(VdmProcess.Answer(handshake, 1));

                // Pings follow at the heartbeat of one second that the device manager gave. They
                // are answered past the 10 s that the first handshake waits before it returns.
                Stopwatch interval = new Stopwatch();
                for (int i = 0; i < 12; i++)
                {
                    string ping = deviceManager.ReceiveXml();
                    Assert.Equal(MessageType.PingRequest, MessageUtility.GetXmlMessageType(ping));
                    if (i > 0)
                        Assert.InRange(interval.ElapsedMilliseconds, 800, 3000);
                    interval.Restart();
                    deviceManager.SendXml(VdmProcess.Answer(ping, 1));
                }

                // Unanswered pings make the VDM handshake again.
                int unanswered = 0;
                string message;
                while (MessageUtility.GetXmlMessageType(message = deviceManager.ReceiveXml()) == MessageType.PingRequest)
                    unanswered++;
                Assert.Equal(MessageType.HandshakeRequest, MessageUtility.GetXmlMessageType(message));
                Assert.InRange(unanswered, 3, 4);

                // An unanswered handshake is sent again.
                message = deviceManager.ReceiveXml();
                Assert.Equal(MessageType.HandshakeRequest, MessageUtility.GetXmlMessageType(message));
                deviceManager.SendXml(VdmProcess.Answer(message, 1));

                // On SIGTERM the VDM shuts down, closes the connection and ends.
                vdm.Terminate();
                while ((message = deviceManager.ReceiveXml()) != null)
                    Assert.Equal(MessageType.PingRequest, MessageUtility.GetXmlMessageType(message));
                Assert.True(vdm.WaitForExit(10000));
            }
        }
    }
}
