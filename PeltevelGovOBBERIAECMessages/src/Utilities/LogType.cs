/*
 * Lists the categories a log line is filed under; TraceLogger.Log prints the member name as the
 * third field of each console line.
 */
namespace Peltevel.Gov.OBBERIA.EC.Utilities
{
    /// <summary>
    /// The category a log line is written under.
    /// </summary>
    public enum LogType
    {
        Info,
        Error,
        Debug,
        Trace,
        Verbose,
        Detailed,
        Diagnostic,
        Full,
        Annotated,
        Extended,
        FileOnly,
        Both,
        /// <summary>
        /// The XML socket agents log the full text of each received message under this category.
        /// </summary>
        MessageViewer,
        Iris,
        Request,
        Response,
        StartCaptureRequest,
        StartCaptureResponse,
        ForceCaptureRequest,
        ForceCaptureResponse,
        StopCaptureRequest,
        StopCaptureResponse,
        CaptureCompleteResponse,
        SampleRequest,
        SampleResponse,
        ThreadInfo,
        ThreadShutdown,
        SocketServer,
        SocketServerAccept,
        SocketServerRead,
        SocketServerSend,
        DeviceManagerSocketServer,
        SocketConnect,
        SocketDisconnect,
        /// <summary>
        /// The socket agents log exceptions raised while processing a received message under this
        /// category.
        /// </summary>
        SocketMessages,
        SocketOperation
    }
}
