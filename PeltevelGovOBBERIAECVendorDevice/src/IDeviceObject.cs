/*
 * Defines the operations a device object exposes: Initialize and Shutdown with no arguments,
 * subscription and capture control driven by DeviceCommandRequest messages, and frame or sample
 * retrieval driven by BERRequest messages.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Peltevel.Gov.OBBERIA.EC.Messages;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    public interface IDeviceObject
    {
        void Initialize();

        void Shutdown();

        void Subscribe(DeviceCommandRequest subscriptionRequest);

        void StartCapture(DeviceCommandRequest startCaptureRequest);

        void ForceCapture(DeviceCommandRequest forceCaptureRequest);

        void StopCapture(DeviceCommandRequest stopCaptureRequest);

        void GetFrame(BERRequest getFrameRequest);

        void GetSample(BERRequest getSampleRequest);
    }
}
