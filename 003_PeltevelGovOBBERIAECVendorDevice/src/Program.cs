using System.Runtime.InteropServices;
using System.Threading;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    /// <summary>
    /// Starts the VDM and shuts it down on Ctrl+C or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ManualResetEvent stopEvent = new ManualResetEvent(false);
            VDMManager manager = new VDMManager();

            // Start blocks until the device manager answers, so it runs on a thread of its own.
            Thread startThread = new Thread(manager.Start) { IsBackground = true };
            startThread.Start();

            using (PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stopEvent.Set(); }))
            using (PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stopEvent.Set(); }))
            {
                stopEvent.WaitOne();
            }

            manager.Shutdown();
        }
    }
}
