using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Xunit;

namespace Peltevel.Gov.OBBERIA.EC.Tests.Helpers
{
    /// <summary>
    /// The VDM program in a process of its own, from a copy of the build output with settings
    /// that point it at the test's device manager port and give its device ports of its own;
    /// without the camera, the copy lacks the camera's native library.
    /// </summary>
    internal sealed class VdmProcess : IDisposable
    {
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "vdm-" + Guid.NewGuid());
        private readonly Process _Process;
        private readonly BlockingCollection<string> _Output = new BlockingCollection<string>();

        public VdmProcess(int deviceManagerPort, int firstDevicePort, bool withCamera = true)
        {
            CopyFolder(AppContext.BaseDirectory, _Folder);
            if (!withCamera)
                File.Delete(Path.Combine(_Folder, "IG-AD100-OBBERIA.DLL"));
            File.WriteAllText(Path.Combine(_Folder, "Peltevel.Gov.OBBERIA.EC.VendorDevice.dll.config"), string.Format(
                "<configuration><appSettings><add key=\"DMSocketPort\" value=\"{0}\" /><add key=\"IrisXmlSocketServerPort\" value=\"{1}\" />" +
                "<add key=\"IrisVideoSocketServerPort\" value=\"{2}\" /><add key=\"IrisSampleSocketServerPort\" value=\"{3}\" /></appSettings></configuration>",
                deviceManagerPort, firstDevicePort, firstDevicePort + 1, firstDevicePort + 2));

            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet", "Peltevel.Gov.OBBERIA.EC.VendorDevice.dll")
            {
                WorkingDirectory = _Folder,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            _Process = new Process { StartInfo = startInfo };
            _Process.OutputDataReceived += (sender, line) => { if (line.Data != null) _Output.Add(line.Data); };
            _Process.Start();
            _Process.BeginOutputReadLine();
        }

        /// <summary>
        /// Waits for a line of the VDM's log that holds the text.
        /// </summary>
        public void WaitForLog(string text)
        {
            string line;
            do
            {
                Assert.True(_Output.TryTake(out line, TimeSpan.FromSeconds(30)), "The VDM logged no line with " + text);
            } while (!line.Contains(text));
        }

        /// <summary>
        /// Sends SIGTERM, as a service manager stops the program.
        /// </summary>
        public void Terminate()
        {
            Process.Start("kill", "-TERM " + _Process.Id).WaitForExit();
        }

        public bool WaitForExit(int milliseconds)
        {
            return _Process.WaitForExit(milliseconds);
        }

        public void Dispose()
        {
            if (!_Process.HasExited)
            {
                _Process.Kill();
                _Process.WaitForExit();
            }
            _Process.Dispose();
            Directory.Delete(_Folder, true);
        }

        /// <summary>
        /// Accepts the VDM's connection on a plain socket at the device manager's port.
        /// </summary>
        public static Peer AcceptDeviceManagerConnection(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            try
            {
                return Peer.Accept(listener, new XmlSocketReader());
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// The answer of a device manager to a handshake or a ping.
        /// </summary>
        public static DeviceManagerEventResponse Answer(string xml, int heartBeat)
        {
            DeviceManagerEventRequest request = MessageSerializer.Deserialize<DeviceManagerEventRequest>(xml);
            DeviceManagerEventResponse response = new DeviceManagerEventResponse { RequestId = request.RequestId, Return = new DeviceManagerEventResponseReturn() };
            if (request.Connect != null)
                response.ConnectResponse = new DeviceManagerEventResponseConnectResponse { HeartBeat = heartBeat };
            return response;
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(source))
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
        }
    }
}
