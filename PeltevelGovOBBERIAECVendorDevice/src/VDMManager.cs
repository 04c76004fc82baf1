/*
 * Registers this vendor device process with a device manager over a socket agent, keeps the link
 * alive with periodic pings, and passes device arrival and removal events from the iris device
 * object on to the manager. The constructor picks the manager address and the port list from app
 * settings. Start then blocks in a handshake retry loop until a connect response arrives, and only
 * after that creates the device object and wires its events. The handshake response handler sets
 * the heartbeat interval and starts a ping loop on the thread pool. When that loop faults it
 * queues HandleConnectionReset, which handshakes again and resends every stored arrival request.
 * The device and arrival dictionaries are static, so all instances share them, and the arrival and
 * removal handlers keep them in step.
 */
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketAgents;
using Peltevel.Gov.OBBERIA.EC.SocketAgents.Delegates;
using Peltevel.Gov.OBBERIA.EC.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    /// <summary>
    /// Owns one socket agent and one wait handle, and Dispose releases both. Shutdown is the
    /// separate path that stops the devices and the pinging.
    /// </summary>
    public class VDMManager: IDisposable
    {
        /// <summary>
        /// Reset before each handshake attempt and set by the handshake response handler or by a
        /// failed handshake send, so HandshakeWithDeviceManager wakes as soon as the current
        /// attempt is settled.
        /// </summary>
        private ManualResetEvent _ThreadNotifyingEvent = new ManualResetEvent(false);
        private DeviceManagerSocketAgent _DMSocketAgent = null;
        /// <summary>
        /// Written from the response handler and from pool threads, and read as the handshake
        /// loop's exit condition.
        /// </summary>
        private bool _IsConnectedToDeviceManager = false;
        /// <summary>
        /// Volatile because the ping loop on a pool thread polls it on every pass, while Shutdown
        /// may run on another thread.
        /// </summary>
        private volatile bool _IsShutdown = false;
        /// <summary>
        /// Seconds. It stays 10 until a connect response replaces it with the manager's heartbeat,
        /// and it serves as both the handshake wait and the ping period. For example, a heartbeat
        /// of 30 gives a 30000 ms wait and a ping every 30 s.
        /// </summary>
        private int _PingInterval = 10;

        private static IrisDeviceObject _IrisDevice = null;
        
        /// <summary>
        /// Keyed by device URI, and holds only devices whose arrival has been raised and not yet
        /// removed.
        /// </summary>
        private static Dictionary<string, BaseDeviceObject> _Devices = new Dictionary<string, BaseDeviceObject>();
        /// <summary>
        /// Keeps each arrival request by URI so that a reconnect can resend it unchanged, with the
        /// same RequestId.
        /// </summary>
        private static Dictionary<string, DeviceManagerEventRequest> _DeviceArrivals = new Dictionary<string, DeviceManagerEventRequest>();
        
        /// <summary>
        /// Fallback list of ports used when no single port is configured. It must be set before
        /// GetPortNumbers runs.
        /// </summary>
        private static int[] _PortNumbers;
        private static string _VDMName;
        public VDMManager()
        {
            VDMManager.VDMName = "Sample Iris VDM";
            // Assigned before GetPortNumbers is called below, since that static method copies this
            // array.
            _PortNumbers = new int[] { 4401, 4402, 4403, 4404, 4405, 4406, 4407, 4408, 4409, 4410 };

            IPAddress DMIPAddress;
            // A missing or whitespace-only setting falls back to loopback. Any other value must
            // parse as an IP address, or IPAddress.Parse throws FormatException out of the
            // constructor.
            if (ConfigurationManager.AppSettings["DMIPAddress"] != null && 
                    ConfigurationManager.AppSettings["DMIPAddress"].Trim() != string.Empty)
            {
                DMIPAddress = IPAddress.Parse(ConfigurationManager.AppSettings["DMIPAddress"]);
            }
            else
            {
                DMIPAddress = IPAddress.Loopback;
            }
            
            _DMSocketAgent = new DeviceManagerSocketAgent(DMIPAddress.ToString(), GetPortNumbers());
            // Only the handshake and ping handlers are attached here. The arrival and removal
            // handlers are attached later in StartDeviceObjects, after a connection exists.
            _DMSocketAgent.OnHandshakeEventResponse += new DeviceManagerEventResponseHandler(DMSocketAgentOnHandshakeEventResponse);
            _DMSocketAgent.OnPingEventResponse += new DeviceManagerEventResponseHandler(DMSocketAgentOnPingEventResponse);
        }

        /// <summary>
        /// The object parameter is unused, so this method fits a thread or pool callback. The
        /// handshake blocks until connected, so no device object is created and no arrival is sent
        /// before the manager has accepted a connect.
        /// </summary>
        public void Start(object data)
        {
            HandshakeWithDeviceManager();
            StartDeviceObjects();
        }

        public void Shutdown()
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.Shutdown(): Initiating VDM {0} shutdown", VDMName), System.Diagnostics.TraceEventType.Information, LogType.Error);
            // The ping loop ends, and queues no reconnect, once this is set.
            _IsShutdown = true;
            
            // Iterates a copy, so a removal raised while a device shuts down can change _Devices
            // without breaking the enumeration.
            foreach (KeyValuePair<string, BaseDeviceObject> keyValuePair in _Devices.ToList())
            {
                keyValuePair.Value.ShutdownDevice();
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.Shutdown(): Device {0} has been shut down", keyValuePair.Value.DeviceUri), System.Diagnostics.TraceEventType.Information, LogType.Error);
            }

            // Nothing here waits for the ping thread or for sends in flight. This fixed 3 s pause
            // is the only gap before the socket is closed.
            Thread.Sleep(3000);
            _DMSocketAgent.Disconnect();

            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.Shutdown(): VDM {0} has been shut down", VDMName), System.Diagnostics.TraceEventType.Information, LogType.Error);
        }

        private void StartDeviceObjects()
        {
            _DMSocketAgent.OnDeviceArrivalEventResponse += new DeviceManagerEventResponseHandler(DMSocketAgentOnDeviceArrivalEventResponse);
            _DMSocketAgent.OnDeviceRemovalEventResponse += new DeviceManagerEventResponseHandler(DMSocketAgentOnDeviceRemovalEventResponse);

            // Handlers are attached before Initialize, so an arrival or removal raised from within
            // Initialize is not missed.
            _IrisDevice = new IrisDeviceObject();
            _IrisDevice.OnDeviceArrivalEventRequest += new DeviceArrivalEventRequestHandler(IrisDeviceOnDeviceArrivalEventRequest);
            _IrisDevice.OnDeviceRemovalEventRequest += new DeviceRemovalEventRequestHandler(IrisDeviceOnDeviceRemovalEventRequest);
            _IrisDevice.Initialize();
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.StartDeviceObjects(): Initialized Iris Device Object with URI {0}", _IrisDevice.DeviceUri), System.Diagnostics.TraceEventType.Information, LogType.Info);
        }

        private void IrisDeviceOnDeviceArrivalEventRequest(DeviceManagerEventRequest deviceArrival)
        {
            // Dictionary.Add throws ArgumentException on an existing key, so a second arrival for
            // the same URI, without a removal in between, stops here before anything is sent. Both
            // dictionaries are keyed by the device object's URI, not by the URI inside the
            // request.
            _Devices.Add(_IrisDevice.DeviceUri, _IrisDevice);
            _DeviceArrivals.Add(_IrisDevice.DeviceUri, deviceArrival);
            
            SendDeviceArrivalRequest(deviceArrival);
        }

        private void IrisDeviceOnDeviceRemovalEventRequest(DeviceManagerEventRequest deviceRemoval)
        {
            // Remove returns false on an absent key without throwing, so a removal with no
            // recorded arrival still sends its request.
            _Devices.Remove(_IrisDevice.DeviceUri);
            _DeviceArrivals.Remove(_IrisDevice.DeviceUri);

            SendDeviceRemovalRequest(deviceRemoval);
        }

        private void HandleConnectionReset(object data)
        {
            // Blocks until reconnected, including the 10 s pause per attempt. The successful
            // handshake response starts a fresh ping loop before the arrivals are resent.
            HandshakeWithDeviceManager();
            
            // A copy, as arrivals and removals may change the dictionary meanwhile.
            foreach (KeyValuePair<string, DeviceManagerEventRequest> keyValuePair in _DeviceArrivals.ToList())
            {
                SendDeviceArrivalRequest(keyValuePair.Value);
            }
        }

        #region Event Handlers

        private void DMSocketAgentOnHandshakeEventResponse(DeviceManagerEventResponse deviceManagerEventResponse)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.DMSocketAgentOnHandshakeEventResponse(): Received connect response from DM for Request ID:{0}", deviceManagerEventResponse.RequestId), System.Diagnostics.TraceEventType.Information, LogType.Detailed);

            // A response without ConnectResponse counts as a refusal, and the handshake loop then
            // retries after its pause.
            if (deviceManagerEventResponse.ConnectResponse != null)
            {
                _IsConnectedToDeviceManager = true;
                _PingInterval = deviceManagerEventResponse.ConnectResponse.HeartBeat;
                // Each accepted connect starts its own ping loop. On the reset path this happens
                // after the earlier loop has ended, because that loop queued the reset on its way
                // out.
                PingDeviceManager();
            }
            else
            {
                _IsConnectedToDeviceManager = false;
            }

            // Set after the connection flag, so the waiting handshake loop sees the new value when
            // it wakes.
            _ThreadNotifyingEvent.Set();
        }

        private void DMSocketAgentOnPingEventResponse(DeviceManagerEventResponse deviceManagerEventResponse)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.DMSocketAgentOnPingEventResponse(): Received ping response from DM for Request ID:{0}", deviceManagerEventResponse.RequestId), System.Diagnostics.TraceEventType.Information, LogType.Diagnostic);
        }

        private void DMSocketAgentOnDeviceArrivalEventResponse(DeviceManagerEventResponse deviceManagerEventResponse)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.DMSocketAgentOnDeviceArrivalEventResponse(): Received device arrival response from DM for Request ID:{0}", deviceManagerEventResponse.RequestId), System.Diagnostics.TraceEventType.Information, LogType.Verbose);
        }

        private void DMSocketAgentOnDeviceRemovalEventResponse(DeviceManagerEventResponse deviceManagerEventResponse)
        {
            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.DMSocketAgentOnDeviceRemovalEventResponse(): Received device removal response from DM for Request ID:{0}", deviceManagerEventResponse.RequestId), System.Diagnostics.TraceEventType.Information, LogType.Full);
        }

        #endregion

        #region Send requests to DM

        private void HandshakeWithDeviceManager()
        {
            //Retry connecting till DM responds
            _IsConnectedToDeviceManager = false;
            // Each attempt waits until the response handler or the send failure path sets the
            // event, or one heartbeat has passed without a reply. The 10 s sleep spaces out
            // retries and also delays the return after success.
            do
            {
                _ThreadNotifyingEvent.Reset();

                ThreadPool.QueueUserWorkItem(new WaitCallback(SendHandshakeSignal));
                // A timed-out wait is not final by itself. A late response that sets the flag
                // during the following sleep still ends the loop at its check.
                _ThreadNotifyingEvent.WaitOne(_PingInterval * 1000);

                Thread.Sleep(10000);
            } while (!_IsConnectedToDeviceManager);

            TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.HandshakeWithDeviceManager(): Connected to Device Manager"), System.Diagnostics.TraceEventType.Information, LogType.Annotated);
        }

        private void PingDeviceManager()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(SendPingSignal));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the one configured port, or all fallback ports when the setting is missing,
        /// empty, "0" or not a number. For example, "4405" gives [4405] and "abc" gives the full
        /// fallback list. A value outside the Int32 range raises OverflowException, which is not
        /// caught here and leaves the constructor.
        /// </summary>
        private static List<int> GetPortNumbers()
        {
            int PortNumber = 0;
            List<int> lstPorts = new List<int>();
            
            string DMPort = ConfigurationManager.AppSettings["DMSocketPort"];

            if (string.IsNullOrEmpty(DMPort) || DMPort == "0")
            {
                lstPorts.AddRange(_PortNumbers);
            }
            else
            {
                try
                {
                    PortNumber = Convert.ToInt32(DMPort, CultureInfo.CurrentCulture);
                    lstPorts.Add(PortNumber);
                }
                catch (FormatException)
                {
                    lstPorts.AddRange(_PortNumbers);
                }
            }

            return lstPorts;
        }

        /// <summary>
        /// Runs on a pool thread queued by HandshakeWithDeviceManager. Each attempt gets a fresh
        /// RequestId, which is also copied into the message's CorrelationID.
        /// </summary>
        private void SendHandshakeSignal(object state)
        {
            //Form Message
            var deviceManagerEventRequest = new DeviceManagerEventRequest()
            {
                RequestId = Guid.NewGuid().ToString(),
                Connect = new DeviceManagerEventRequestConnect()
                {
                    APIVersion = "5.0.0.0",
                    VDM = new DeviceManagerEventRequestConnectVDM()
                                    {
                                        VDMName = VDMName,
                                        VDMVersion = "3.2.0.0",
                                        Vendor = "Example Devices Ltd"
                                    }
                }
            };

            // The request is serialized and then encoded as ASCII, so any non-ASCII character in
            // its values is sent as '?'.
            SocketMessage socketMessage = new SocketMessage()
            {
                CorrelationID = deviceManagerEventRequest.RequestId,
                IsRequest = true,
                MessageType = MessageType.HandshakeRequest,
                Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(deviceManagerEventRequest))
            };

            try
            {
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendHandshakeSignal(): Sending connect request to DM with Request Id:{0}", socketMessage.CorrelationID), System.Diagnostics.TraceEventType.Information, LogType.Annotated);
                _DMSocketAgent.SendRequest(socketMessage);
            }
            catch (SocketAgentException ex)
            {
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendHandshakeSignal(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.Annotated);
                _IsConnectedToDeviceManager = false;
                // Setting the event ends the handshake loop's wait early, but the loop still
                // sleeps 10 s before retrying.
                _ThreadNotifyingEvent.Set();
            }
        }

        private void SendPingSignal(object state)
        {
            // One request object is reused across passes, and only its RequestId changes each
            // time.
            var deviceManagerEventRequest = new DeviceManagerEventRequest();
            deviceManagerEventRequest.Ping = new DeviceManagerEventRequestPing()
            {
                VDMName = VDMName
            };
            
            bool isFaulted = false;
            int failureCount = 0;
            while (!isFaulted && !_IsShutdown)
            {
                // Before each send, the previous ping's RequestId is looked up in
                // CorrelationIDDictionary. Finding it counts as a miss, and not finding it resets
                // the count. The first pass has a null id, so it always resets. If checks 2, 3 and
                // 4 all find their ids, the loop faults at the fourth without sending, while any
                // check that finds nothing sets the count back to 0.
                if (deviceManagerEventRequest.RequestId != null && CorrelationIDDictionary.Contains(deviceManagerEventRequest.RequestId))
                {
                    failureCount++;
                    if (failureCount >= 3)
                    {
                        isFaulted = true;
                        break;
                    }
                }
                else
                {
                    isFaulted = false;
                    failureCount = 0;
                }

                // Replaced after the check, so the next pass tests the id sent in this one.
                deviceManagerEventRequest.RequestId = Guid.NewGuid().ToString();

                SocketMessage socketMessage = new SocketMessage() 
                {
                    CorrelationID = deviceManagerEventRequest.RequestId,
                    IsRequest = true,
                    MessageType = MessageType.PingRequest,
                    Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(deviceManagerEventRequest))
                };

                try
                {
                    TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendPingSignal(): Sending ping request to DM with Request Id:{0}", socketMessage.CorrelationID), System.Diagnostics.TraceEventType.Information, LogType.Debug);
                    _DMSocketAgent.SendRequest(socketMessage);
                }
                catch (SocketAgentException ex)
                {
                    TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendPingSignal(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.Debug);
                    // A send failure faults the loop at once, without waiting for three misses.
                    // Other exceptions end the loop without a reconnect.
                    isFaulted = true;
                    break;
                }
                catch (Exception ex)
                {
                    TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendPingSignal(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.Debug);
                    break;
                }

                // The interval is read on every pass, so a new heartbeat from a later handshake
                // also applies to a loop already running.
                Thread.Sleep(_PingInterval * 1000);
            }

            // A reconnect is queued only when faulted and not shut down, and this ping thread
            // ends.
            if (isFaulted && !_IsShutdown)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(HandleConnectionReset));
            }
        }

        /// <summary>
        /// A failed send is only logged. When the request came from an arrival event it stays in
        /// _DeviceArrivals, so it is sent again only on a later reconnect.
        /// </summary>
        private void SendDeviceArrivalRequest(DeviceManagerEventRequest deviceArrival)
        {
            try
            {
                // deviceArrival.Arrival must be set, because reading it throws
                // NullReferenceException, which the SocketAgentException handler below does not
                // catch.
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendDeviceArrivalRequest(): Sending {0} device arrival event request with device URI {1} to DM with RequestId:{2}", deviceArrival.Arrival.Modality.ToString(), deviceArrival.Arrival.DeviceURI, deviceArrival.RequestId), System.Diagnostics.TraceEventType.Information, LogType.Trace);

                SocketMessage socketMessage = new SocketMessage()
                {
                    CorrelationID = deviceArrival.RequestId,
                    IsRequest = true,
                    MessageType = MessageType.DeviceArrivalRequest,
                    Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(deviceArrival))
                };

                _DMSocketAgent.SendRequest(socketMessage);
            }
            catch (SocketAgentException ex)
            {
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendDeviceArrivalRequest(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.Trace);
            }
        }

        /// <summary>
        /// A failed removal send is only logged. Nothing keeps it for resending, and its entries
        /// are already gone from both dictionaries.
        /// </summary>
        private void SendDeviceRemovalRequest(DeviceManagerEventRequest deviceRemoval)
        {
            try
            {
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendDeviceRemovalRequest(): Sending device removal event request for device URI {0} to DM with RequestId:{1}", deviceRemoval.Removal.DeviceURI, deviceRemoval.RequestId), System.Diagnostics.TraceEventType.Information, LogType.Extended);

                SocketMessage socketMessage = new SocketMessage()
                {
                    CorrelationID = deviceRemoval.RequestId,
                    IsRequest = true,
                    MessageType = MessageType.DeviceRemovalRequest,
                    Message = Encoding.ASCII.GetBytes(MessageSerializer.Serialize(deviceRemoval))
                };

                _DMSocketAgent.SendRequest(socketMessage);
            }
            catch (SocketAgentException ex)
            {
                TraceLogger.Log(string.Format(CultureInfo.CurrentCulture, "VDMManager.SendDeviceRemovalRequest(): Exception - {0}", ex.Message + Environment.NewLine + ex.StackTrace), System.Diagnostics.TraceEventType.Error, LogType.Extended);
            }
        }

        #endregion
        
        #region IDisposable

        /// <summary>
        /// Static, so all instances share one name, and the constructor sets it again each time an
        /// instance is built.
        /// </summary>
        public static string VDMName
        {
            get { return _VDMName; }
            private set { _VDMName = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed members are released only when disposing is true, so the finalizer path releases
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _ThreadNotifyingEvent.Close();
                _ThreadNotifyingEvent = null;

                _DMSocketAgent.Disconnect();
                _DMSocketAgent = null;
            }
        }

        ~VDMManager()
        {
            Dispose(false);
        }
        #endregion
    }
}
