namespace Peltevel.Gov.OBBERIA.EC.SocketAgents
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Delegates;
    using Gov.OBBERIA.EC.Messages;
    using Gov.OBBERIA.EC.Sockets.Common.Readers;
    using Gov.OBBERIA.EC.Utilities;

    /// <summary>
    /// Sample Socket Agent Class
    /// </summary>
    /// <remarks>Client of a device's sample socket server: sends BER requests for the sample and receives the BER responses</remarks>
    public class SampleSocketAgent : BaseSocketAgent
    {
        #region Events

        /// <summary>
        /// Raised on each BER response received
        /// </summary>
        public event SampleResponseHandler OnSampleResponse;

        #endregion

        #region Constructors

        /// <summary>
        /// Paramaterized Constructor to Initialize Server Name and Port
        /// </summary>
        public SampleSocketAgent(string serverName, int portNo)
            : base(serverName, portNo)
        {
            this.Reader = new BERSocketReader();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Decodes the BER response and raises the event
        /// </summary>
        protected override void ProcessMessage(byte[] messageBytes)
        {
            try
            {
                BERResponse response = new BERResponse();
                if (response.Deserialize(messageBytes) && this.OnSampleResponse != null)
                {
                    this.OnSampleResponse(response);
                }
            }
            catch (Exception exception)
            {
                TraceLogger.Log(
                                string.Format(CultureInfo.CurrentCulture, 
                                "SampleSocketAgent.ProcessMessage(): Exception - {0}", 
                                exception.Message + Environment.NewLine + exception.StackTrace), 
                                TraceEventType.Error, 
                                LogType.SocketMessages);
            }
        }

        #endregion
    }
}
