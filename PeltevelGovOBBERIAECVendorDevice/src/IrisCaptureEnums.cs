namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    /// <summary>
    /// Status codes that the native library reports to the status callback during a capture.
    /// </summary>
    public enum IrisCaptureStatus
    {
        STATUS_COMPLETED = 0,
        STATUS_TRACKING = 1,
        STATUS_FAILURE = 2
    }

    /// <summary>
    /// Which eye to capture, with the values of AD100.eEyes.
    /// </summary>
    public enum IrisCaptureOption
    {
        IRIS_OPTION_LEFT = AD100.eEyes.EYE_LEFT,
        IRIS_OPTION_RIGHT = AD100.eEyes.EYE_RIGHT,
        IRIS_OPTION_DUAL = AD100.eEyes.EYE_BOTH
    }

    /// <summary>
    /// How the native library captures.
    /// </summary>
    public enum IrisCaptureMode
    {
        ICM_OPTIMAL_NO_FLASH = 0
    }
}
