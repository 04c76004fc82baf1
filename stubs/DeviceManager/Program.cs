// Stand-in for the device manager (DM), a separate server that is not in this repository. It
// answers VDMs and applications from what it receives: handshake, ping, device arrival and
// removal (remembered and forwarded to the applications), and the running devices request.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketServer;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.Utilities;

namespace Peltevel.Gov.OBBERIA.EC.DeviceManager
{
    public static class Program
    {
        private static readonly Dictionary<string, DeviceManagerEventRequestArrival> _Devices = new Dictionary<string, DeviceManagerEventRequestArrival>();
        private static DeviceManagerSocketServer _Server;
        private static int _HeartBeat = 10;

        public static void Main()
        {
            string heartBeat = ConfigurationManager.AppSettings["HeartBeat"];
            if (!string.IsNullOrEmpty(heartBeat))
                _HeartBeat = Convert.ToInt32(heartBeat, CultureInfo.InvariantCulture);

            _Server = new DeviceManagerSocketServer(Enumerable.Range(4401, 10).ToList());
            _Server.OnHandshakeEventRequest += OnHandshakeEventRequest;
            _Server.OnPingEventRequest += OnPingEventRequest;
            _Server.OnDeviceArrivalEventRequest += OnDeviceArrivalEventRequest;
            _Server.OnDeviceRemovalEventRequest += OnDeviceRemovalEventRequest;
            _Server.OnRunningDevicesRequest += OnRunningDevicesRequest;
            new Thread(_Server.Start) { IsBackground = true }.Start();

            ManualResetEvent stopEvent = new ManualResetEvent(false);
            using (PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stopEvent.Set(); }))
            using (PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stopEvent.Set(); }))
            {
                stopEvent.WaitOne();
            }
            _Server.Shutdown();
        }

        private static void OnHandshakeEventRequest(DeviceManagerEventRequest request, SocketState socketState)
        {
            DeviceManagerEventResponse response = NewResponse(request.RequestId);
            response.ConnectResponse = new DeviceManagerEventResponseConnectResponse()
            {
                APIVersion = request.Connect.APIVersion,
                Vendor = "Example Devices Ltd",
                DMName = "Device Manager stand-in",
                DMVersion = "1.0.0.0",
                HeartBeat = _HeartBeat
            };
            Reply(response, request.RequestId, MessageType.HandshakeResponse, socketState);
        }

        private static void OnPingEventRequest(DeviceManagerEventRequest request, SocketState socketState)
        {
            Reply(NewResponse(request.RequestId), request.RequestId, MessageType.PingResponse, socketState);
        }

        private static void OnDeviceArrivalEventRequest(DeviceManagerEventRequest request, SocketState socketState)
        {
            lock (_Devices)
                _Devices[request.Arrival.DeviceURI] = request.Arrival;
            Reply(NewResponse(request.RequestId), request.RequestId, MessageType.DeviceArrivalResponse, socketState);
            Forward(request, MessageType.DeviceArrivalRequest);
        }

        private static void OnDeviceRemovalEventRequest(DeviceManagerEventRequest request, SocketState socketState)
        {
            lock (_Devices)
                _Devices.Remove(request.Removal.DeviceURI);
            Reply(NewResponse(request.RequestId), request.RequestId, MessageType.DeviceRemovalResponse, socketState);
            Forward(request, MessageType.DeviceRemovalRequest);
        }

        private static void OnRunningDevicesRequest(ClientCommandRequest request, SocketState socketState)
        {
            ClientCommandResponse response = new ClientCommandResponse();
            response.RequestId = request.RequestId;
            response.Return = new ClientCommandResponseReturn() { Value = ReturnValueCode.Success, FailureReason = FailureReasonCode.NoError };
            lock (_Devices)
                response.RunningDevicesInfo = _Devices.Values.Select(MessageUtility.ConvertToClientCommandResponse).ToArray();
            Reply(response, request.RequestId, MessageType.ClientRunningDevicesInfoResponse, socketState);
        }

        private static DeviceManagerEventResponse NewResponse(string requestId)
        {
            DeviceManagerEventResponse response = new DeviceManagerEventResponse();
            response.RequestId = requestId;
            response.Return = new DeviceManagerEventResponseReturn() { Value = ReturnValueCode.Success, FailureReason = FailureReasonCode.NoError };
            return response;
        }

        private static void Reply(object response, string requestId, MessageType messageType, SocketState socketState)
        {
            _Server.Send(ToSocketMessage(response, requestId, messageType), socketState.Socket);
        }

        /// <summary>
        /// Sent as it came, not as a request of the stand-in's own, so that a VDM's resent arrival
        /// is not taken for its own reply.
        /// </summary>
        private static void Forward(DeviceManagerEventRequest request, MessageType messageType)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "DeviceManager: Forwarding {0} to the applications", messageType), TraceEventType.Information, LogType.Info);
            _Server.SendToAllClients(ToSocketMessage(request, request.RequestId, messageType));
        }

        private static SocketMessage ToSocketMessage(object message, string requestId, MessageType messageType)
        {
            return new SocketMessage()
            {
                IsRequest = false,
                MessageType = messageType,
                CorrelationID = requestId,
                Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(message))
            };
        }
    }
}
