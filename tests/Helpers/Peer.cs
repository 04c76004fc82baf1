using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.SocketServer;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common;
using Peltevel.Gov.OBBERIA.EC.Sockets.Common.Readers;

namespace Peltevel.Gov.OBBERIA.EC.Tests.Helpers
{
    /// <summary>
    /// The other end of a connection, on a plain socket, split into messages by the project's
    /// own readers.
    /// </summary>
    internal sealed class Peer : IDisposable
    {
        private readonly Socket _Socket;
        private readonly BaseSocketReader _Reader;
        private readonly SocketState _State = new SocketState(1 << 16);
        private readonly Queue<byte[]> _Received = new Queue<byte[]>();

        private Peer(Socket socket, BaseSocketReader reader)
        {
            _Socket = socket;
            _Socket.ReceiveTimeout = 20000;
            _Reader = reader;
        }

        public static Peer Connect(int port, BaseSocketReader reader)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, port);
            return new Peer(socket, reader);
        }

        public static Peer Accept(TcpListener listener, BaseSocketReader reader)
        {
            return new Peer(listener.AcceptSocket(), reader);
        }

        public void Send(byte[] bytes)
        {
            _Socket.Send(bytes);
        }

        public void SendXml(object message)
        {
            Send(Encoding.ASCII.GetBytes(MessageSerializer.Serialize(message)));
        }

        /// <summary>
        /// The next message, or null once the other end has closed the connection.
        /// </summary>
        public byte[] Receive()
        {
            while (_Received.Count == 0)
            {
                int count = _Socket.Receive(_State.Buffer);
                if (count == 0)
                    return null;
                foreach (byte[] message in _Reader.ParseRequest(count, _State))
                    _Received.Enqueue(message);
            }
            return _Received.Dequeue();
        }

        public T Receive<T>()
        {
            return MessageSerializer.Deserialize<T>(ReceiveXml());
        }

        /// <summary>
        /// The next XML message, or null once the other end has closed the connection.
        /// </summary>
        public string ReceiveXml()
        {
            byte[] message = Receive();
            return message == null ? null : Encoding.ASCII.GetString(message);
        }

        public void Dispose()
        {
            _Socket.Close();
        }

        /// <summary>
        /// Runs the server's accept loop on a thread of its own and returns once it listens.
        /// </summary>
        public static void StartServer(BaseSocketServer server)
        {
            ManualResetEvent started = new ManualResetEvent(false);
            server.OnSocketServerStarted += () => started.Set();
            new Thread(server.Start) { IsBackground = true }.Start();
            if (!started.WaitOne(10000))
                throw new TimeoutException("The socket server did not start");
        }

        public static byte[] Xml(object message)
        {
            return Encoding.ASCII.GetBytes(MessageSerializer.Serialize(message));
        }
    }
}
