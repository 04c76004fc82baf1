using System;

namespace Peltevel.Gov.OBBERIA.EC.SocketAgents
{
    /// <summary>
    /// Agent Exception Type
    /// </summary>
    public enum AgentExceptionType
    {
        /// <summary>
        /// Exception while trying to Connect to Communicaiton Manager
        /// </summary>
        Connection,
        /// <summary>
        /// Exception while trying to Send data to other end 
        /// </summary>
        Send,
        /// <summary>
        /// Exception while trying to Receive data to other end 
        /// </summary>
        Receive,
        /// <summary>
        /// Exception while trying to Disconnect Communicaiton Manager
        /// </summary>
        Disconnection
    }
}
