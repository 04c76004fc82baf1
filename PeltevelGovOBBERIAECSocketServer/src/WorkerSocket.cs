using System;
using System.Net.Sockets;

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    /// <summary>
    /// WorkerSocket
    /// </summary>
    public sealed class WorkerSocket
    {
        /// <summary>
        /// Read only property to return Unique Identifier of the Worker Socket.
        /// </summary>
        public Guid UniqueId { get; private set; }

        /// <summary>
        /// Read only property indicating if the socket belongs to VDM or not.
        /// </summary>
        public bool IsVDM { get; private set; }

        /// <summary>
        /// Read only property to fetch the Client program name. If VDM, returns null.
        /// </summary>
        public string ProgramName { get; private set; }

        /// <summary>
        /// Property containing the actual socket.
        /// </summary>
        public Socket Socket { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isVDM">Boolean indicating if the connection is to be established 
        /// through the VDM.</param>
        /// <param name="programName">Client Program Name</param>
        /// <param name="socket">Actual socket object.</param>
        public WorkerSocket(bool isVDM, string programName, Socket socket)
        {
            // A new Guid is generated for every instance, so two WorkerSocket objects never share
            // an identifier even when they wrap the same socket or program name.
            UniqueId = System.Guid.NewGuid();
            IsVDM = isVDM;
            ProgramName = programName;
            // Socket keeps a public setter while the other properties are fixed at construction,
            // so the underlying connection can be replaced without changing the identifier.
            Socket = socket;
        }
    }
}
