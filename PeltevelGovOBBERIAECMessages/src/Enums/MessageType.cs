namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// Kinds of the messages exchanged between device manager, devices and clients. Unknown is
    /// the default value, which MessageUtility.GetXmlMessageType takes as "not correlated".
    /// </summary>
    public enum MessageType
    {
        Unknown = 0,
        HandshakeRequest,
        HandshakeResponse,
        PingRequest,
        PingResponse,
        DeviceArrivalRequest,
        DeviceArrivalResponse,
        DeviceRemovalRequest,
        DeviceRemovalResponse,
        ClientRunningDevicesInfoRequest,
        ClientRunningDevicesInfoResponse,
        EventSubscriptionRequest,
        EventSubscriptionResponse,
        StartCaptureRequest,
        StartCaptureResponse,
        ForceCaptureRequest,
        ForceCaptureResponse,
        StopCaptureRequest,
        StopCaptureResponse,
        GetFrameRequest,
        GetFrameResponse,
        GetSampleRequest,
        GetSampleResponse,
        CaptureCompleteEventRequest,
        CaptureCompleteEventResponse,
        DetectionEventRequest,
        DetectionEventResponse,
        UserFeedbackEventRequest,
        UserFeedbackEventResponse,
        /// <summary>
        /// Agent messages whose successful sends are not logged.
        /// </summary>
        Monitor,
        /// <summary>
        /// Server messages whose successful sends are not logged.
        /// </summary>
        RequestAlive
    }
}
