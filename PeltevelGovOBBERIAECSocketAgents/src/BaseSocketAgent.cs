namespace Peltevel.Gov.OBBERIA.EC.SocketAgents
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Gov.OBBERIA.EC.Messages;
    using Gov.OBBERIA.EC.Sockets.Common;
    using Gov.OBBERIA.EC.Sockets.Common.Readers;
    using Gov.OBBERIA.EC.Utilities;

    /// <summary>
    /// Base Socket Agent Class
    /// </summary>
    /// <remarks>Base class of all the agents in Socket Agent Dll</remarks>
    public abstract class BaseSocketAgent : IDisposable
    {
        #region Private Variables

        /// <summary>
        /// Flag to Indicate wheather the Socket Port Identified
        /// </summary>
        private bool _IsPortIdentified;

        /// <summary>
        /// Host/Remote Machine Name
        /// </summary>
        private string _ServerName;

        /// <summary>
        /// Socket Port Number
        /// </summary>
        private int _PortNumber;

        /// <summary>
        /// Possible Port Numbers hosting the Socket Server
        /// </summary>
        private List<int> _PortNumbers;

        /// <summary>
        /// IP Endpoint
        /// </summary>
        private IPEndPoint _RemoteEndpoint;

        /// <summary>
        /// Socket Buffer Size
        /// </summary>
        private int _BufferSize = 4096;

        /// <summary>
        /// Socket Object
        /// </summary>
        private Socket _Socket;

        #endregion

        #region Protected Variables

        /// <summary>
        /// Abstract Method for Process Message
        /// </summary>
        protected abstract void ProcessMessage(byte[] messageBytes);

        /// <summary>
        /// Socket Reader
        /// </summary>
        /// <remarks>Has the logic to parse the socket stream</remarks>
        protected BaseSocketReader Reader { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Paramaterized Constructor to Initialize Server Name and Port
        /// </summary>
        protected BaseSocketAgent(string serverName, int portNo)
        {
            this._ServerName = serverName;
            this._PortNumber = portNo;
            this._PortNumbers = new List<int>();
            this._PortNumbers.Add(portNo);
            // SetBufferSize runs from the base constructor but tests the runtime type, so derived
            // agents get their size before any socket exists.
            this.SetBufferSize();
        }

        /// <summary>
        /// Paramaterized Constructor to Initialize Server Name and Port
        /// </summary>
        public BaseSocketAgent(string serverName, List<int> portNumbers)
        {
            // The caller's list is kept, not copied, so later changes to it affect probing.
            // _PortNumber stays 0 until a port has been identified, so logs written before then,
            // other than those of the probe itself, show port 0.
            this._ServerName = serverName;
            this._PortNumbers = portNumbers;
            this.SetBufferSize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Connect to the specified host
        /// </summary>
        public bool Connect()
        {
            bool success = false;
            try
            {
                // Only the first successful connect probes the candidate list. After that, the
                // identified port is reconnected directly.
                if (!this._IsPortIdentified)
                {
                    success = this.IdentifyPortAndConnect();
                }
                else
                {
                    // The endpoint supplies only the address family; the connect call uses the
                    // server name and port.
                    this._RemoteEndpoint = GetRemoteEndpoint(this._ServerName, this._PortNumber);

                    // Create new Socket
                    this._Socket = new Socket(this._RemoteEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                    // Set Buffer
                    this._Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this._BufferSize);
                    this._Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this._BufferSize);

                    // Set Linger Options
                    this._Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 3000));

                    // Connect
                    this._Socket.Connect(this._ServerName, this._PortNumber);

                    success = true;
                    TraceLogger.Log(
                                    string.Format(CultureInfo.CurrentCulture, 
                                    this.GetType().Name + ".Connect(): Connected to socket server {0}:{1} with remote endpoint {2}", 
                                    this._ServerName, 
                                    this._PortNumber,
                                    this._Socket.RemoteEndPoint.ToString()), 
                                    TraceEventType.Information, 
                                    LogType.SocketConnect);
                }

                // The receive loop is started only after a successful connect. It runs until the
                // peer closes, the socket disconnects or a read fails.
                if (success)
                {
                    // Receive response from server
                    this.ReceiveData();
                }
            }
            catch (ObjectDisposedException exception)
            {
                // Only these three exception types turn into a false result. Any other exception
                // reaches the caller.
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".Connect(): Exception in connecting to socket server {0}:{1} - {2}", 
                                this._ServerName, 
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketConnect);
            }
            catch (InvalidOperationException exception)
            {
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".Connect(): Exception in connecting to socket server {0}:{1} - {2}", 
                                this._ServerName, 
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketConnect);
            }
            catch (SocketException exception)
            {
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".Connect(): Exception in connecting to socket server {0}:{1} - {2}", 
                                this._ServerName, 
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketConnect);
            }              

            return success;
        }

        /// <summary>
        /// Disconnect from the socket server
        /// </summary>
        public bool Disconnect()
        {
            bool success;
            try
            {
                if (this._Socket != null)
                {
                    TraceLogger.Log(
                                    string.Format(
                                                    CultureInfo.CurrentCulture,
                                                    this.GetType().Name + ".Disconnect(): Disconnecting from socket server {0}:{1} ", 
                                                    this._ServerName, 
                                                    this._PortNumber), 
                                                    TraceEventType.Information, 
                                                    LogType.SocketDisconnect);

                    // Shutdown and Close are guarded separately so a failed shutdown still closes
                    // the socket.
                    try
                    {
                        //// Shutdown and end the connection
                        this._Socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception exception)
                    {
                        TraceLogger.Log(
                                        string.Format(CultureInfo.CurrentCulture, 
                                        this.GetType().Name + ".Disconnect(): Exception in disconnecting (shutdown) from socket server {0}:{1} - {2}", 
                                        this._ServerName, 
                                        this._PortNumber, 
                                        exception.Message + Environment.NewLine + exception.StackTrace), 
                                        TraceEventType.Error, 
                                        LogType.SocketDisconnect);
                    }

                    try
                    {
                        // Close the socket connection explicitly
                        this._Socket.Close();
                    }
                    catch (Exception exception)
                    {
                        TraceLogger.Log(
                                        string.Format(CultureInfo.CurrentCulture, 
                                        this.GetType().Name + ".Disconnect(): Exception in disconnecting (close) from socket server {0}:{1} - {2}", 
                                        this._ServerName, 
                                        this._PortNumber, 
                                        exception.Message + Environment.NewLine + exception.StackTrace), 
                                        TraceEventType.Error, 
                                        LogType.SocketDisconnect);
                    }
                }

                success = true;
            }
            finally
            {
                // The socket is nulled even on failure so the next SendRequest reconnects. The
                // identified port is kept.
                this._Socket = null;
            }

            return success;
        }

        /// <summary>
        /// Send Socket Message to Server
        /// </summary>
        /// <param name="message">Socket Message</param>
        public void SendRequest(SocketMessage message)
        {
            // The connection is opened lazily. The result of Connect is ignored, and the Connected
            // check below decides. A socket that is no longer connected is closed first.
            if (this._Socket == null || !this._Socket.Connected)
            {
                this._Socket?.Close();
                this.Connect();
            }

            // The state is created even without a socket so the failure path below can use its
            // flag.
            SocketState state = new SocketState(this._BufferSize) { Socket = this._Socket, MessageType = message.MessageType };

            if (this._Socket != null && this._Socket.Connected)
            {
                try
                {
                    // Write correlation Id and message type into dictionary
                    if (message.IsRequest)
                    {
                        // The entry is added before the send starts, because the background reader
                        // may receive the reply while this thread is still waiting. A failed send
                        // removes it again below.
                        CorrelationIDDictionary.Add(message.CorrelationID, message.MessageType);
                    }

                    IAsyncResult sendResult = this._Socket.BeginSend(message.Message, 0, message.Message.Length, SocketFlags.None, null, state);

                    // The wait makes the send blocking for the caller. SendCallback then completes
                    // the send on this thread, so its failure flag is set before it is read below;
                    // the catch blocks below set the same flag.
                    sendResult.AsyncWaitHandle.WaitOne();
                    this.SendCallback(sendResult);
                    sendResult.AsyncWaitHandle.Close();

                    // Successful Monitor messages are not logged.
                    if (message.MessageType != MessageType.Monitor)
                    {
                        TraceLogger.Log(
                                            string.Format(
                                                            CultureInfo.CurrentCulture,
                                                            this.GetType().Name + 
                                                            ".SendRequest(): {0} with Request Id {1} sent successfully to server {2}", 
                                                            message.MessageType.ToString(), 
                                                            message.CorrelationID,
                                                            this._Socket.RemoteEndPoint.ToString()), 
                                                            TraceEventType.Information, 
                                                            LogType.SocketMessages);
                    }

                    //// To reduce load on device side only for device manager socket server
                    if (this is DeviceManagerSocketAgent)
                    {
                        // This blocks the calling thread, so consecutive sends on that agent are
                        // at least 250 ms apart, at most four per second.
                        Thread.Sleep(250);
                    }
                }
                catch (ObjectDisposedException exception)
                {
                    state.IsSendException = true;
                    TraceLogger.Log(
                                    string.Format(CultureInfo.CurrentCulture, 
                                    this.GetType().Name + ".SendCallback(): Exception in sending to server {0}:{1} - {2}", 
                                    this._ServerName, 
                                    this._PortNumber, 
                                    exception.Message + Environment.NewLine + exception.StackTrace), 
                                    TraceEventType.Error, 
                                    LogType.SocketMessages);
                }
                catch (SocketException exception)
                {
                    state.IsSendException = true;
                    TraceLogger.Log(
                                    string.Format(CultureInfo.CurrentCulture, 
                                    this.GetType().Name + ".SendRequest(): Exception in sending message to socket server {0}:{1} - {2}", 
                                    this._ServerName, 
                                    this._PortNumber, 
                                    exception.Message + Environment.NewLine + exception.StackTrace), 
                                    TraceEventType.Error, 
                                    LogType.SocketMessages);
                }
                catch (Exception exception)
                {
                    state.IsSendException = true;
                    TraceLogger.Log(
                                    string.Format(CultureInfo.CurrentCulture, 
                                    this.GetType().Name + ".SendRequest(): Exception in sending message to socket server {0}:{1} - {2}", 
                                    this._ServerName, 
                                    this._PortNumber, 
                                    exception.Message + Environment.NewLine + exception.StackTrace), 
                                    TraceEventType.Error,
                                    LogType.SocketMessages);
                }
            }
            else
            {
                state.IsSendException = true;
            }

            if (state.IsSendException)
            {
                // Remove correlation Id from the dictionary
                if (message.IsRequest)
                {
                    CorrelationIDDictionary.Correlate(message.CorrelationID);
                }

                // The socket is left as it is. The next SendRequest reconnects only if it is null
                // or no longer connected.
                throw new SocketAgentException(this._ServerName, this._PortNumber, AgentExceptionType.Send);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// SendRequest invokes this method when AsyncSend call finishes its operation
        /// </summary>
        /// <param name="ar">Async Transaction</param>
        private void SendCallback(IAsyncResult ar)
        {
            SocketState state = (SocketState)ar.AsyncState;
            try
            {
                // EndSend completes the asynchronous send and surfaces its errors. Failures here
                // reach SendRequest only through the state flag.
                state.Socket.EndSend(ar);
            }
            catch (ObjectDisposedException exception)
            {
                state.IsSendException = true;
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".SendCallback(): Exception in sending to server {0}:{1} - {2}", 
                                this._ServerName,
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketMessages);
            }
            catch (SocketException exception)
            {
                state.IsSendException = true;
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".SendCallback(): Exception in sending to server {0}:{1} - {2}", 
                                this._ServerName,
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketMessages);
            }
            catch (Exception exception)
            {
                state.IsSendException = true;
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".SendCallback(): Exception in sending to server {0}:{1} - {2}", 
                                this._ServerName,
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketMessages);
            }
        }

        /// <summary>
        /// This callback method invokes when AsyncReceive call finishes its operation
        /// </summary>
        /// <param name="ar">Async Transaction</param>
        private void ReadCallback(IAsyncResult ar)
        {
            SocketState state = (SocketState)ar.AsyncState;
            int bytesRead = 0;
            try
            {
                // If the socket is no longer connected, EndReceive is skipped and no new receive
                // is posted, which ends the read loop.
                if (state.Socket.Connected)
                {
                    bytesRead = state.Socket.EndReceive(ar);
                }
                else
                {
                    return;
                }

                // Zero bytes means the server closed its side. No receive is posted again, so the
                // loop ends here.
                if (bytesRead > 0)
                {
                    // Parse the data received from the server
                    List<byte[]> messageBytesList = this.Reader.ParseRequest(bytesRead, state);

                    #region Process Messages in seperate thread

                    // Process Message
                    if (messageBytesList.Count > 0)
                    {
                        foreach (byte[] messageBytes in messageBytesList)
                        {
                            // Each parsed message is handled on its own thread-pool thread. The
                            // subclass must therefore tolerate concurrent calls, and messages may
                            // be processed out of arrival order.
                            ThreadPool.QueueUserWorkItem(this.ProcessMessage, messageBytes);
                        }
                    }

                    #endregion

                    // Receive the remianing data from the Server
                    if (state.Socket.Connected)
                    {
                        // A new array is allocated for each read. The same state object is passed
                        // on, so anything the reader keeps in it survives between reads.
                        state.Buffer = null;
                        state.Buffer = new byte[this._BufferSize];
                        state.Socket.BeginReceive(state.Buffer, 0, this._BufferSize, SocketFlags.None, new AsyncCallback(this.ReadCallback), state);
                    }
                }
            }
            catch (Exception exception)
            {
                // No new receive is posted after a read error, so this connection receives nothing
                // more until Connect runs again.
                state.IsReadException = true;
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".ReadCallback(): Exception in reading from server {0}:{1} - {2}", 
                                this._ServerName,
                                this._PortNumber, 
                                exception.Message + Environment.NewLine + exception.StackTrace),
                                TraceEventType.Error, 
                                LogType.SocketOperation);
            }
        }

        /// <summary>
        /// Receive data
        /// </summary>
        private void ReceiveData()
        {
            SocketState state = new SocketState(this._BufferSize) { Socket = this._Socket };
            try
            {
                if (this._Socket != null)
                {
                    // Start receiving data from the server
                    this._Socket.BeginReceive(state.Buffer, 0, this._BufferSize, SocketFlags.None, new AsyncCallback(this.ReadCallback), state);
                }
            }
            catch (ObjectDisposedException exception)
            {
                state.IsReadException = true;
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".ReceiveData(): Exception in receiving data from server - {0}", 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketOperation);
            }
            catch (SocketException exception)
            {
                state.IsReadException = true;
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".ReceiveData(): Exception in receiving data from server - {0}", 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketOperation);
            }
            catch (Exception exception)
            {
                // Exceptions caught here do not set the flag, so they are logged only and trigger
                // no retry below.
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                this.GetType().Name + ".ReceiveData(): Exception in receiving data from server - {0}", 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error,
                                LogType.SocketMessages);
            }

            // After a failed start, the receive is retried once if the socket still reports
            // connected. The retry is outside the try, so a second failure propagates. Without a
            // connection a SocketAgentException is thrown.
            if (state.IsReadException)
            {
                if (this._Socket != null && this._Socket.Connected)
                {
                    state.Buffer = null;
                    state.Buffer = new byte[this._BufferSize];

                    // Receive the remianing data from the Server
                    this._Socket.BeginReceive(state.Buffer, 0, this._BufferSize, SocketFlags.None, new AsyncCallback(this.ReadCallback), state);
                }
                else
                {
                    throw new SocketAgentException(this._ServerName, this._PortNumber, AgentExceptionType.Receive);
                }
            }
        }

        /// <summary>
        /// Call Abstract Process Data
        /// </summary>
        /// <param name="state">StateObject</param>
        private void ProcessMessage(object state)
        {
            // This adapter matches the WaitCallback signature required by
            // ThreadPool.QueueUserWorkItem.
            this.ProcessMessage((byte[])state);
        }

        /// <summary>
        /// Remote endpoint information to connect
        /// </summary>
        /// <param name="serverName">Server Name</param>
        /// <param name="portNo">Socket Port Number</param>
        private static IPEndPoint GetRemoteEndpoint(string serverName, int portNo)
        {
            // serverName must be an IPv4 or IPv6 literal. A host name makes Parse throw
            // FormatException, which Connect does not catch, so it reaches the caller.
            IPAddress ip = IPAddress.Parse(serverName);                

            return new IPEndPoint(ip, portNo);
        }

        /// <summary>
        /// Identify Port and Connect
        /// </summary>
        private bool IdentifyPortAndConnect()
        {
            bool success = false;
            // Ports are tried in list order, and the first that accepts wins. With an empty list
            // no connection is attempted and false is returned.
            for (int i = 0; i < this._PortNumbers.Count; i++)
            {
                // Each candidate gets its own socket. The endpoint only supplies the address
                // family, as Connect is given the server name and port.
                this._RemoteEndpoint = GetRemoteEndpoint(this._ServerName, this._PortNumbers[i]);

                // Create new Socket
                this._Socket = new Socket(this._RemoteEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                // Set Buffer
                this._Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this._BufferSize);
                this._Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this._BufferSize);

                // Connect
                try
                {
                    this._Socket.Connect(this._ServerName, this._PortNumbers[i]);
                    success = true;
                    // Remembering the port makes every later Connect skip probing. Disconnect
                    // never clears this, so this instance does not find a server again if it moves
                    // to another candidate port.
                    this._PortNumber = this._PortNumbers[i];
                    this._IsPortIdentified = true;
                    TraceLogger.Log(
                                    string.Format(CultureInfo.CurrentCulture, 
                                    this.GetType().Name + ".IdentifyPortAndConnect(): Connected to socket server {0}:{1} with remote endpoint {2}", 
                                    this._ServerName, 
                                    this._PortNumber,
                                    this._Socket.RemoteEndPoint.ToString()), 
                                    TraceEventType.Information,
                                    LogType.SocketConnect);
                    break;
                }
                catch (SocketException exception)
                {
                    // A refused connection moves on to the next candidate port, unless it was the
                    // last one. Any other socket error stops the probe at once. Either way, the
                    // socket of the failed attempt is closed, and Connect catches the rethrown
                    // exception and returns false.
                    this._Socket.Close();
                    TraceLogger.Log(
                                    string.Format(CultureInfo.CurrentCulture, 
                                    this.GetType().Name + ".IdentifyPortAndConnect(): Exception in trying to connect to socket server on {0}:{1} - {2}", 
                                    this._ServerName, 
                                    this._PortNumbers[i], 
                                    exception.Message + Environment.NewLine + exception.StackTrace), 
                                    TraceEventType.Error, 
                                    LogType.SocketConnect);

                    // Check for exception if port is busy or if socket server is not listening
                    if (exception.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        // If port is available but socket service is not started
                        if (i == this._PortNumbers.Count - 1)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Set Buffer Size
        /// </summary>
        private void SetBufferSize()
        {
            // Buffer size set for video/sample server
            if (this is VideoSocketAgent || this is SampleSocketAgent)
            {
                // This is 32768 bytes, eight times the 4096 default. The value sizes the OS send
                // and receive buffers and every receive array.
                this._BufferSize = 32768;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Implement Dispose
        /// </summary>
        /// <remarks>
        /// do not make this method virtual.  
        /// A derived class should not be able to override this method.
        /// </remarks>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">If disposing equals true; dispose managed objects</param>
        private void Dispose(bool disposing)
        {
            // Errors while disconnecting are swallowed so Dispose does not throw from this path.
            if (disposing)
            {
                try
                {
                    this.Disconnect();
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Use C# destructor syntax for finalization code.
        /// This destructor will run only if the Dispose method does not get called.
        /// It gives your base class the opportunity to finalize.
        /// Do not provide destructors in types derived from this class.
        /// </summary>
        ~BaseSocketAgent()
        {
            this.Dispose(false);
        }
    }
}
