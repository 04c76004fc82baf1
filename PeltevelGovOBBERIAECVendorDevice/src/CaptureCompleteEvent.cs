/*
 * Defines callback signatures that hand a raw image byte array to capture-complete and preview
 * subscribers.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    public delegate void CaptureCompleteEventHandler(byte[] image);
    public delegate void PreviewEventHandler(byte[] image);
}
