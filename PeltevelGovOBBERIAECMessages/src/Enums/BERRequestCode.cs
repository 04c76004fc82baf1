namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// What a BER request asks a device for.
    /// </summary>
    public enum BERRequestCode
    {
        /// <summary>
        /// The current preview frame, answered by the video socket server while a capture runs.
        /// </summary>
        GetSampleFrame,
        /// <summary>
        /// The captured sample, answered by the sample socket server.
        /// </summary>
        GetSampleViewFrame
    }
}
