using System;
using System.Collections.Generic;
using System.Globalization;
using Peltevel.Gov.OBBERIA.EC.Utilities;

namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// This class holds the request and response mapping
    /// </summary>
    public class CorrelationIDDictionary
    {
        /// <summary>
        /// Guards every access to the correlation ID table.
        /// </summary>
        private static object LockObject;

        /// <summary>
        /// Holds all request ID - Message Type mapping 
        /// </summary>
        private static IDictionary<System.Guid, MessageType> _CorrelationIDs;

        /// <summary>
        /// Holds the corresponding request and response messages
        /// </summary>
        private static IDictionary<MessageType, MessageType> _RequestResponseMap;

        static CorrelationIDDictionary()
        {
            LockObject = new Object();
            // Initial capacity of 10000 pending requests avoids rehashing as entries accumulate.
            _CorrelationIDs = new Dictionary<System.Guid, MessageType>(10000);
            _RequestResponseMap = new Dictionary<MessageType, MessageType>();

            // Each request type maps to the response type expected for it. Correlate indexes this
            // map directly, so a request type stored through Add but missing here throws
            // KeyNotFoundException there.
            _RequestResponseMap.Add(MessageType.CaptureCompleteEventRequest, MessageType.CaptureCompleteEventResponse);
            _RequestResponseMap.Add(MessageType.ClientRunningDevicesInfoRequest, MessageType.ClientRunningDevicesInfoResponse);
            _RequestResponseMap.Add(MessageType.DetectionEventRequest, MessageType.DetectionEventResponse);
            _RequestResponseMap.Add(MessageType.DeviceArrivalRequest, MessageType.DeviceArrivalResponse);
            _RequestResponseMap.Add(MessageType.DeviceRemovalRequest, MessageType.DeviceRemovalResponse);
            _RequestResponseMap.Add(MessageType.HandshakeRequest, MessageType.HandshakeResponse);
            _RequestResponseMap.Add(MessageType.PingRequest, MessageType.PingResponse);
            _RequestResponseMap.Add(MessageType.EventSubscriptionRequest, MessageType.EventSubscriptionResponse);
            _RequestResponseMap.Add(MessageType.ForceCaptureRequest, MessageType.ForceCaptureResponse);
            _RequestResponseMap.Add(MessageType.GetFrameRequest, MessageType.GetFrameResponse);
            _RequestResponseMap.Add(MessageType.GetSampleRequest, MessageType.GetSampleResponse);
            _RequestResponseMap.Add(MessageType.StartCaptureRequest, MessageType.StartCaptureResponse);
            _RequestResponseMap.Add(MessageType.StopCaptureRequest, MessageType.StopCaptureResponse);
            _RequestResponseMap.Add(MessageType.UserFeedbackEventRequest, MessageType.UserFeedbackEventResponse);
            // Unknown maps to itself, so an ID that was never added or was already correlated
            // yields Unknown instead of throwing.
            _RequestResponseMap.Add(MessageType.Unknown, MessageType.Unknown);
        }

        /// <summary>
        /// Adds to the list of requests - maps correlation ID to message type of the request
        /// </summary>
        /// <param name="correlationID">The unique identifier sent in the request</param>
        /// <param name="messageType">The MessageTYpe is the type of messages (both request and response</param>
        public static void Add(string correlationID, MessageType messageType)
        {
            lock (LockObject)
            {
                try
                {
                    // The ID must parse as a Guid. A null, malformed or already present ID throws
                    // inside this try, is only logged, and leaves the table unchanged; the caller
                    // is not told.
                    _CorrelationIDs.Add(new Guid(correlationID), messageType);
                }
                catch (Exception ex)
                {
                    TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "CorrelationIDDictionary.Add(): Exception in adding to correlation dictionary - {0}:{1} - {2}", messageType.ToString(), correlationID, ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.FileOnly);
                }
            }
        }

        /// <summary>
        /// Correlates the request and response - Both request and response must have same correlation ID
        /// </summary>
        /// <param name="correlationID">The unique identifier sent in thr request and response</param>
        /// <returns>The request message type for which the correlation ID is passed</returns>
        public static MessageType Correlate(string correlationID)
        {
            MessageType requestMessageType = MessageType.Unknown;
            // Parsed outside any try, so a null or malformed ID throws to the caller.
            Guid correlationGuid = new Guid(correlationID);
            // The existence check, the read and the removal happen under one lock.
            lock (LockObject)
            {
                if (_CorrelationIDs.ContainsKey(correlationGuid))
                {
                    requestMessageType = _CorrelationIDs[correlationGuid];
                    // Each ID correlates once; a second call with the same ID returns Unknown.
                    _CorrelationIDs.Remove(correlationGuid);
                }
            }

            // Return the correct response type for the given Request type
            return _RequestResponseMap[requestMessageType];
        }

        /// <summary>
        /// Checks if the message with the correlation ID exists
        /// </summary>
        /// <param name="correlationID">The unique identifier send with the request/response</param>
        /// <returns>True - if found successfully, otherwise false</returns>
        public static bool Contains(string correlationID)
        {
            // Same Guid parsing rule as Correlate; this check does not remove the entry.
            Guid correlationGuid = new Guid(correlationID);
            lock (LockObject)
            {
                if (_CorrelationIDs.ContainsKey(correlationGuid))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
