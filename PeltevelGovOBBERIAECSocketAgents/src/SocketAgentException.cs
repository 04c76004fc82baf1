namespace Peltevel.Gov.OBBERIA.EC.SocketAgents
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Socket Agent Exception
    /// </summary>
    /// <remarks>Thrown when an agent cannot connect, send or receive</remarks>
    public class SocketAgentException : Exception
    {
        #region Constructors

        /// <summary>
        /// Paramaterized Constructor to Initialize Server Name, Port and what failed
        /// </summary>
        public SocketAgentException(string serverName, int portNumber, AgentExceptionType exceptionType)
            : base(string.Format(CultureInfo.CurrentCulture, "{0} failed on socket server {1}:{2}", exceptionType, serverName, portNumber))
        {
        }

        #endregion
    }
}
