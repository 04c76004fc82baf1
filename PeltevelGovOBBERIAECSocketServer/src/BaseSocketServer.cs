/*
 * Runs a TCP listener that passes each client's incoming bytes to a pluggable reader and
 * dispatches every parsed message to a derived class on the thread pool. Start binds the first
 * free port from a list, then blocks its calling thread in an accept loop. Each accepted socket
 * enters a chain of asynchronous receives that reposts itself after every non-empty read. The
 * callbacks and the one-argument Send share one field holding the most recently accepted or read
 * socket, so replies without an explicit socket go to that client. Buffer size and close behaviour
 * depend on which derived server type is running, and Shutdown closes worker sockets and the
 * listener, which also ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using Peltevel.Gov.OBBERIA.EC.Utilities;
using System.Configuration;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketServer;
using Peltevel.Gov.OBBERIA.EC.SocketServer.Delegates;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    /// <summary>
    /// Socket server for handling client connections
    /// </summary>
    public abstract class BaseSocketServer : IDisposable
    {
        #region Class Member Declarations
        /// <summary>
        /// Local address that every port is bound on, taken from the IPAddress app setting or else
        /// loopback.
        /// </summary>
        private IPAddress _LocalIPAddress = null;
        /// <summary>
        /// List of the Port Numbers
        /// </summary>
        private List<int> _PortNumbers = null;
        /// <summary>
        /// Port of the current bind attempt in Start; after a successful start this is the bound
        /// port, which Shutdown's log lines report.
        /// </summary>
        private int _PortNumber = 0;
       
        /// <summary>
        /// TCP/IP Listener instance
        /// </summary>
        private Socket _Listener = null;
        /// <summary>
        /// Instance of worker socket
        /// </summary>
        private Socket _WorkerSocket = null;

        /// <summary>
        /// Instance of event handler for the notifying event on having started a socket server at a given port
        /// </summary>
        public event Delegates.SocketServerStartedHandler OnSocketServerStarted;
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Processes incoming client message
        /// </summary>
        /// <param name="messageBytes">Message received from the client</param>
        /// <param name="socketState">Socket State instance</param>
        protected abstract void ProcessMessage(byte[] messageBytes, SocketState socketState);
        #endregion

        #region Socket Reader

        /// <summary>
        /// Socket Reader Instance
        /// </summary>
        public BaseSocketReader Reader { get; set; }

        #endregion

        /// <summary>
        /// AcceptCallBack signals this so that Start's loop, waiting between accepts, posts the
        /// next one. It is manual-reset, so Start resets it before each BeginAccept.
        /// </summary>
        private ManualResetEvent _ThreadNotifyingEvent = new ManualResetEvent(false);
        /// <summary>
        /// Default of 4096 bytes for both socket buffer options and each receive; SetBufferSize
        /// raises it for some server types.
        /// </summary>
        private int _BufferSize = 4096;

        #region Constructor
        /// <summary>
        /// Instantiates the socket server and listener with the specified list of ports
        /// </summary>
        /// <param name="portNumbers"></param>
        public BaseSocketServer(List<int> portNumbers)
        {
            // The list is kept as passed and not copied; Start tries its ports in order, so the
            // first entry is preferred.
            _PortNumbers = portNumbers;

            // A missing or blank setting falls back to loopback; a non-blank value that isn't a
            // valid address makes IPAddress.Parse throw, failing construction.
            if (ConfigurationManager.AppSettings["IPAddress"] != null && ConfigurationManager.AppSettings["IPAddress"].Trim() != String.Empty)
            {
                _LocalIPAddress = IPAddress.Parse(ConfigurationManager.AppSettings["IPAddress"]);
            }
            else
            {
                _LocalIPAddress = IPAddress.Loopback;
            }

            // SetBufferSize tests the runtime type, so it already sees the derived class here,
            // inside the base constructor.
            SetBufferSize();
        }

        /// <summary>
        /// Instantiates the socket server and listener with the specified port 
        /// </summary>
        /// <param name="portNo"></param>
        protected BaseSocketServer(int portNo)
        {
            // Wraps the single port in a list so Start treats both constructors alike; with one
            // port, an address-in-use error is rethrown at once because that port is also the
            // last.
            _PortNumbers = new List<int>();
            _PortNumbers.Add(portNo);

            // Same address rule as the list constructor.
            if (ConfigurationManager.AppSettings["IPAddress"] != null && ConfigurationManager.AppSettings["IPAddress"].Trim() != String.Empty)
            {
                _LocalIPAddress = IPAddress.Parse(ConfigurationManager.AppSettings["IPAddress"]);
            }
            else
            {
                _LocalIPAddress = IPAddress.Loopback;
            }

            SetBufferSize();
        }
        #endregion

        #region Public Instance Methods
        /// <summary>
        /// Starts the socket server listener
        /// </summary>
        public void Start()
        {
            int portNo = 0;
            IPEndPoint ipEndPoint = null;
            Socket listenerSocket = null;

            // Tries each port until one binds. For ports [5000, 5001], if 5000 is in use the error
            // is logged, that socket is closed and 5001 is tried; if 5001 is also in use the
            // exception propagates because it is the last. Any other socket error is rethrown at
            // once. The list needs at least one port, or listenerSocket is still null when the
            // options are set below.
            for (int i = 0; i < _PortNumbers.Count; i++)
            {
                portNo = _PortNumber = _PortNumbers[i];

                ipEndPoint = new IPEndPoint(_LocalIPAddress, portNo);

                // _Listener is updated on every attempt so Shutdown closes whichever socket is
                // current.
                _Listener = listenerSocket = new Socket(ipEndPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                try
                {
                    listenerSocket.Bind(ipEndPoint);
                }
                catch (SocketException ex)
                {
                    TraceLogger.Log(
                        String.Format(CultureInfo.CurrentCulture, "{0}.Start(): Exception in trying to start socket server on {1}:{2} - {3}",
                        GetType().Name, _LocalIPAddress.ToString(), portNo, ex.Message + Environment.NewLine + ex.StackTrace),
                        TraceEventType.Error, LogType.SocketServer);

                    if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                    {
                        if (i == _PortNumbers.Count - 1)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }

                    // Only reached for address-in-use on a port that isn't the last; the unbound
                    // socket is discarded before the next try.
                    listenerSocket.Close();
                    continue;
                }

                // Bind succeeded, so no further ports are tried.
                break;
            }

            // AcceptCallBack applies these same three settings again to each accepted socket.
            listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, _BufferSize);
            listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, _BufferSize);
            // Linger is enabled with 3000 seconds (LingerOption counts seconds), so Close can wait
            // that long for unsent data.
            listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 3000));

            // Backlog of 10 pending connections waiting to be accepted.
            listenerSocket.Listen(10);

            TraceLogger.Log(
                String.Format(CultureInfo.CurrentCulture, "{0}.Start(): Socket server listening at {1}:{2}",
                GetType().Name, _LocalIPAddress.ToString(), portNo),
                TraceEventType.Information, LogType.SocketServer);

            // Raised on the thread that called Start, after the listener is ready and before the
            // blocking accept loop.
            if (OnSocketServerStarted != null)
            {
                OnSocketServerStarted();
            }            

            try
            {
                // Never exits normally: Start blocks its caller for the server's lifetime and
                // keeps one accept outstanding at a time. Once Shutdown closes the listener, the
                // pending accept completes and AcceptCallBack signals. The next BeginAccept on the
                // closed socket then throws, and the catch below logs it before Start returns.
                while (true)
                {
                    // Reset before posting so that a signal left over from the previous accept
                    // can't let WaitOne return early.
                    _ThreadNotifyingEvent.Reset();

                    listenerSocket.BeginAccept(new AsyncCallback(AcceptCallBack), listenerSocket);

                    _ThreadNotifyingEvent.WaitOne();
                }
            }
            catch (Exception ex)
            {
                TraceLogger.Log(
                    String.Format(CultureInfo.CurrentCulture, "{0}.Start(): Exception in trying to accept client connections - {1}",
                    GetType().Name, ex.Message + Environment.NewLine + ex.StackTrace),
                    TraceEventType.Error, LogType.SocketServer);
            }
        }

        /// <summary>
        /// Sends message to client
        /// </summary>
        /// <param name="message">Message that needs to be sent to client</param>
        public void Send(SocketMessage message)
        {
            // Targets _WorkerSocket, which AcceptCallBack and ReadCallback overwrite. With several
            // clients this reaches whichever socket was accepted or read from last; if it is null
            // or disconnected, nothing is sent.
            Send(message, _WorkerSocket);
        }

        /// <summary>
        /// Sends message to client
        /// </summary>
        /// <param name="message">Message that needs to be sent to client</param>
        public void Send(SocketMessage message, Socket workerSocket)
        {
            // Requests are registered by correlation ID before the connection check, so one is
            // registered even when the socket is closed and nothing goes out.
            if (message.IsRequest)
            {
                CorrelationIDDictionary.Add(message.CorrelationID, message.MessageType);
            }

            // This state is the async state of BeginSend, so SendCallback can reach the socket and
            // flag a failure back here.
            SocketState state = new SocketState(_BufferSize);
            state.MessageType = message.MessageType;
            state.Socket = workerSocket;

            // A null or disconnected socket skips the send silently, with no exception and no log
            // entry.
            if ((workerSocket != null) && (workerSocket.Connected))
            {
                try
                {
                    // No callback is passed to BeginSend; completion is handled by the explicit
                    // SendCallback call after the wait.
                    IAsyncResult result = workerSocket.BeginSend(message.Message, 0, message.Message.Length, SocketFlags.None, null, state);

                    // Waiting on the handle makes the send synchronous. Send returns only after
                    // the async send has completed or failed, and SendCallback has completed it on
                    // this thread, so a failed send is not logged as sent.
                    result.AsyncWaitHandle.WaitOne();
                    SendCallback(result);
                    result.AsyncWaitHandle.Close();

                    // Keep-alive requests are left out of the success log; failures flagged by
                    // SendCallback are logged there instead.
                    if (!state.IsSendException && message.MessageType != MessageType.RequestAlive)
                    {
                        TraceLogger.Log(
                            String.Format(CultureInfo.CurrentCulture, "{0}.Send(): {1} with Request Id {2} sent successfully to client {3}",
                            GetType().Name, message.MessageType.ToString(), message.CorrelationID, workerSocket.RemoteEndPoint.ToString()),
                            TraceEventType.Information, LogType.SocketServerSend);
                    }

                    //Wait for some time after sending PositioningMessage to Device Manager App so that both the Client/Server can 
                    //be in sync with each other
                    if (this is DeviceManagerSocketServer)
                    {
                        // The pause applies to every message this server type sends and holds the
                        // calling thread for 250 ms per send.
                        Thread.Sleep(250);
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors raised outside SendCallback, such as from BeginSend itself or
                    // from reading RemoteEndPoint.
                    state.IsSendException = true;

                    TraceLogger.Log(
                        String.Format(CultureInfo.CurrentCulture, "{0}.Send(): Exception - {1}",
                        GetType().Name, ex.Message + Environment.NewLine + ex.StackTrace),
                        TraceEventType.Error, LogType.SocketServerSend);
                }
            }
        }

        /// <summary>
        /// Shutdown the socket connections
        /// </summary>
        public void Shutdown()
        {
            // Video and sample servers close only their own last-used worker socket. Other types,
            // and these two when they have no worker socket, call
            // WorkerSocketCollection.ShutdownAll instead.
            if ((this is VideoSocketServer || this is SampleSocketServer) && _WorkerSocket != null)
            {
                try
                {
                    // Shutdown and Close each have their own try, so a failed shutdown still lets
                    // Close run.
                    try { _WorkerSocket.Shutdown(SocketShutdown.Both); }
                    catch (Exception ex)
                    {
                        TraceLogger.Log(
                            String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): Exception in shutting down worker socket on port {1} - {2}",
                            GetType().Name, _PortNumber, ex.Message + Environment.NewLine + ex.StackTrace),
                            TraceEventType.Error, LogType.DeviceManagerSocketServer);
                    }

                    try { _WorkerSocket.Close(); }
                    catch (Exception ex)
                    {
                        TraceLogger.Log(
                            String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): Exception in closing worker socket on port {1} - {2}",
                            GetType().Name, _PortNumber, ex.Message + Environment.NewLine + ex.StackTrace),
                            TraceEventType.Error, LogType.DeviceManagerSocketServer);
                    }

                    TraceLogger.Log(
                        String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): Worker socket has been shut down",
                        GetType().Name),
                        TraceEventType.Information, LogType.DeviceManagerSocketServer);
                }
                finally
                {
                    // Cleared even when closing fails, so a second Shutdown call on this type
                    // takes the other branch.
                    _WorkerSocket = null;
                }
            }
            else
            {
                WorkerSocketCollection.ShutdownAll();

                TraceLogger.Log(
                String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): All worker sockets have been shut down",
                GetType().Name),
                TraceEventType.Information, LogType.DeviceManagerSocketServer);
            }

            // One-second pause between closing the workers and closing the listener.
            Thread.Sleep(1000);

            try
            {
                // Null after an earlier Shutdown or if Start never ran, so repeated calls skip
                // this block and only log.
                if (_Listener != null)
                {
                    try { _Listener.Shutdown(SocketShutdown.Both); }
                    catch (Exception ex)
                    {
                        TraceLogger.Log(
                            String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): Exception in shutting down listener socket {1} - {2}",
                            GetType().Name, _Listener.LocalEndPoint.ToString(), ex.Message + Environment.NewLine + ex.StackTrace),
                            TraceEventType.Error, LogType.DeviceManagerSocketServer);
                    }

                    // Closing the listener is what ends Start's accept loop, as traced there.
                    try { _Listener.Close(); }
                    catch (Exception ex)
                    {
                        TraceLogger.Log(
                            String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): Exception in closing listener socket {1} - {2}",
                            GetType().Name, _Listener.LocalEndPoint.ToString(), ex.Message + Environment.NewLine + ex.StackTrace),
                            TraceEventType.Error, LogType.DeviceManagerSocketServer);
                    }
                }

                TraceLogger.Log(
                    String.Format(CultureInfo.CurrentCulture, "{0}.Shutdown(): Socket server listening on Port:{1} has been shut down",
                    GetType().Name, _PortNumber),
                    TraceEventType.Information, LogType.DeviceManagerSocketServer);
            }
            finally
            {
                // Cleared even if closing failed, so later calls don't retry this listener.
                _Listener = null;
            }
        } 
        #endregion

        #region Private Instance Methods
        /// <summary>
        /// Callback for accepting client connections
        /// </summary>
        /// <param name="ar"></param>
        private void AcceptCallBack(IAsyncResult ar)
        {
            try
            {
                // Signalled before EndAccept can throw, so Start moves on even when this accept
                // fails, including after the listener has been closed.
                _ThreadNotifyingEvent.Set();

                Socket listenerSocket = (Socket)ar.AsyncState;

                // The new socket becomes the target of the one-argument Send until another accept
                // or read replaces it.
                Socket workerSocket = _WorkerSocket = listenerSocket.EndAccept(ar);

                workerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, _BufferSize);
                workerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, _BufferSize);
                workerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 3000));

                TraceLogger.Log(
                    String.Format(CultureInfo.CurrentCulture, "{0}.AcceptCallback(): Accepted connection from client {1}",
                    GetType().Name, workerSocket.RemoteEndPoint.ToString()),
                    TraceEventType.Information, LogType.SocketServerAccept);

                // Each connection gets its own state object, reused for every receive on that
                // socket. Its Buffer must hold at least _BufferSize bytes, because each read
                // requests that many.
                SocketState state = new SocketState(_BufferSize);
                state.Socket = workerSocket;

                // Starts the receive chain; ReadCallback reposts this same call after each
                // non-empty read.
                workerSocket.BeginReceive(state.Buffer, 0, _BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
            }
            catch (Exception ex)
            {
                TraceLogger.Log(
                    String.Format(CultureInfo.CurrentCulture, "{0}.AcceptCallBack(): Exception - {1}",
                    GetType().Name, ex.Message + Environment.NewLine + ex.StackTrace),
                    TraceEventType.Error, LogType.SocketServerAccept);
            }
        }

        /// <summary>
        /// Completes sending data, once Send has waited for it
        /// </summary>
        /// <param name="ar"></param>
        private void SendCallback(IAsyncResult ar)
        {
            // Runs synchronously on Send's thread, after the wait handle has fired.
            SocketState state = (SocketState)ar.AsyncState;

            try
            {
                // EndSend rethrows any error from the asynchronous send. All three catch branches
                // set the flag and log without exception details, and Send reads that flag to
                // decide whether to log success.
                state.Socket.EndSend(ar);
            }
            catch (ObjectDisposedException)
            {
                state.IsSendException = true;

                TraceLogger.Log(
                        String.Format(CultureInfo.CurrentCulture, "{0}.SendCallback(): Exception in sending data",
                        GetType().Name),
                        TraceEventType.Error, LogType.SocketServerSend);
            }
            catch (SocketException)
            {
                state.IsSendException = true;

                TraceLogger.Log(
                        String.Format(CultureInfo.CurrentCulture, "{0}.SendCallback(): Exception in sending data",
                        GetType().Name),
                        TraceEventType.Error, LogType.SocketServerSend);
            }
            catch (Exception)
            {
                state.IsSendException = true;

                TraceLogger.Log(
                        String.Format(CultureInfo.CurrentCulture, "{0}.SendCallback(): Exception in sending data",
                        GetType().Name),
                        TraceEventType.Error, LogType.SocketServerSend);
            }
        }

        /// <summary>
        /// Callback for reading data sent
        /// </summary>
        /// <param name="ar"></param>
        private void ReadCallback(IAsyncResult ar)
        {
            SocketState state = (SocketState)ar.AsyncState;
            // Makes this socket the target of the one-argument Send, so a reply without an
            // explicit socket goes to the client that sent data most recently.
            _WorkerSocket = state.Socket;
            int receivedLength = 0;
            try
            {
                // A socket that is no longer connected ends its read chain without calling
                // EndReceive, and is closed, unless WorkerSocketCollection holds it: the device
                // manager server's sockets are closed there.
                if (state.Socket.Connected)
                {
                    receivedLength = state.Socket.EndReceive(ar);
                }
                else
                {
                    if (!(this is DeviceManagerSocketServer))
                        state.Socket.Close();
                    return;
                }


                // A zero-byte read means the client closed its side. No further receive is posted,
                // so reading on this socket stops, and it is closed as above.
                if (receivedLength > 0)
                {
                    // Reader turns the receivedLength new bytes in state into a list of message
                    // byte arrays. An empty list dispatches nothing, but the next receive is still
                    // posted.
                    List<byte[]> messageBytesCollection = Reader.ParseRequest(receivedLength, state);

                    if (messageBytesCollection.Count > 0)
                    {
                        foreach (byte[] messageBytes in messageBytesCollection)
                        {
                            // Bundles message and state into one object because a
                            // QueueUserWorkItem callback takes a single argument; the keys must
                            // match those read in ProcessMessage(Object).
                            Dictionary<string, object> dictionary = new Dictionary<string, object>();
                            dictionary.Add("Message", messageBytes);
                            dictionary.Add("SocketState", state);
                            // Each message gets its own pool work item, so messages from one read
                            // may be processed concurrently and in any order, all sharing the same
                            // SocketState.
                            ThreadPool.QueueUserWorkItem(ProcessMessage, dictionary);
                        }
                    }

                    // Reposted only while connected; otherwise the chain ends here without closing
                    // the socket.
                    if (state.Socket.Connected)
                    {
                        state.Socket.BeginReceive(state.Buffer, 0, _BufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
                    }
                }
                else if (!(this is DeviceManagerSocketServer))
                {
                    state.Socket.Close();
                }
            }
            catch (Exception ex)
            {
                // No receive is reposted after an exception, so reading on this socket stops; the
                // socket is not closed here.
                state.IsReadException = true;

                TraceLogger.Log(
                    String.Format(CultureInfo.CurrentCulture, "{0}.ReadCallback(): Exception - {1}",
                    GetType().Name, ex.Message + Environment.NewLine + ex.StackTrace),
                    TraceEventType.Error, LogType.SocketServerRead);
            }
        }

        /// <summary>
        /// Starts the processing of request received, on a separate thread
        /// </summary>
        /// <param name="state"></param>
        private void ProcessMessage(Object state)
        {
            // Unpacks what ReadCallback queued; a missing key or wrong type throws on the pool
            // thread.
            Dictionary<string, object> dictionary = (Dictionary<string, object>)state;
            byte[] messageBytes = (byte[])dictionary["Message"];
            SocketState socketState = (SocketState)dictionary["SocketState"];
            // Hands off to the derived class's implementation, which runs on the pool thread.
            ProcessMessage(messageBytes, socketState);
        }

        /// <summary>
        /// Set the send and receive buffer size
        /// </summary>
        private void SetBufferSize()
        {
            // Runtime type check, valid inside the base constructor; every other server type keeps
            // 4096.
            if (this is VideoSocketServer || this is SampleSocketServer)
            {
                // 1 << 15 is 32768 bytes, used for both socket buffer options and each receive
                // length.
                _BufferSize = (1 << 15); //Set to 32 KB
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose the instances
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs Shutdown, then releases the accept event.
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Shutdown closes the listener before the event that Start waits on is closed.
                Shutdown();

                if (_ThreadNotifyingEvent != null)
                {
                    _ThreadNotifyingEvent.Close();
                    // Nulled so that a repeated Dispose skips closing it again; Shutdown still
                    // runs on each call.
                    _ThreadNotifyingEvent = null;
                }
            }
        }

        /// <summary>        
        /// Finalizer
        /// </summary>
        ~BaseSocketServer()
        {
            // With disposing false nothing is released, so the finalizer neither shuts down nor
            // closes any socket.
            Dispose(false);
        }

        #endregion
    }
}
