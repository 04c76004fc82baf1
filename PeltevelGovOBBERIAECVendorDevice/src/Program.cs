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
            // The socket servers, the ping loop and the device poll each hold a pool thread for
            // good, so the pool starts with room for them beside the message handlers.
            ThreadPool.SetMinThreads(32, 32);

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
