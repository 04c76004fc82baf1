/*
 * Defines callback signatures for device arrival and removal; both take a
 * DeviceManagerEventRequest, which IrisDeviceObject fills with either an Arrival or a Removal
 * section.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Peltevel.Gov.OBBERIA.EC.Messages;
using System.Net.NetworkInformation;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    public delegate void DeviceArrivalEventRequestHandler(DeviceManagerEventRequest deviceArrival);
    public delegate void DeviceRemovalEventRequestHandler(DeviceManagerEventRequest deviceRemoval);
}
