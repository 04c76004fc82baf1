/*
 * Keeps a process-wide list of worker sockets, each tagged with a program name and a VDM flag, so
 * other code can register a connection and later look it up by name. Every read and write of the
 * list happens under one shared lock object, including the background sweep. The static
 * constructor starts a loop that every five seconds closes and drops entries whose socket is null
 * or no longer connected. ShutdownAll closes every socket and nulls it, and leaves the removal of
 * those entries to that loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using Peltevel.Gov.OBBERIA.EC.Utilities;

namespace Peltevel.Gov.OBBERIA.EC.SocketServer
{
    /// <summary>
    /// Static holder for the worker socket list; it has no instance state.
    /// </summary>
    public sealed class WorkerSocketCollection
    {
        #region Member variables

        /// <summary>
        /// Single monitor that serializes every access to _Sockets, for callers and for the cleanup
        /// loop alike.
        /// </summary>
        private static object _LockObject;
        /// <summary>
        /// Registered sockets in insertion order; entries are removed only by RemoveUnusedSockets.
        /// </summary>
        private static List<WorkerSocket> _Sockets;
        #endregion

        #region Private Constructor

        /// <summary>
        /// Private so the type is never instantiated; all state and behavior are static.
        /// </summary>
        private WorkerSocketCollection()
        {
        }
        #endregion

        #region Static Constructor

        /// <summary>
        /// Runs once before the first use of any member, so the lock, the list and the cleanup loop
        /// exist before Add or any lookup runs.
        /// </summary>
        static WorkerSocketCollection()
        {
            _LockObject = new object();
            _Sockets = new List<WorkerSocket>();
            // RemoveUnusedSockets never returns, so it holds one thread-pool thread for the life
            // of the process.
            ThreadPool.QueueUserWorkItem(RemoveUnusedSockets);
        }
        #endregion

        public static void Add(Socket workerSocket, string programName, bool isVDM)
        {
            lock (_LockObject)
            {
                // No duplicate check is made, so the same program name can be registered more than
                // once.
                _Sockets.Add(new WorkerSocket(isVDM, programName, workerSocket));
            }
        }

        /// <summary>
        /// Scans the whole list without stopping at the first hit, so with duplicate names the most
        /// recently added entry wins; returns null when no name matches.
        /// </summary>
        public static Socket GetSocket(string programName)
        {
            WorkerSocket matchingSocket = null;
            lock (_LockObject)
            {
                for (int i = 0; i < _Sockets.Count; i++)
                {
                    WorkerSocket wSocket = _Sockets[i];
                    if (wSocket != null && wSocket.ProgramName == programName)
                    {
                        matchingSocket = wSocket;
                    }

                }
            }
            return matchingSocket != null ? matchingSocket.Socket : null;
        }

        /// <summary>
        /// Builds a new list under the lock, so the caller can iterate the result while Add or the
        /// sweep changes the collection.
        /// </summary>
        public static List<Socket> GetClientSockets()
        {
            List<Socket> clientSockets = new List<Socket>();
            lock (_LockObject)
            {
                for (int i = 0; i < _Sockets.Count; i++)
                {
                    WorkerSocket wSocket = _Sockets[i];
                    if (wSocket != null && !wSocket.IsVDM)
                        clientSockets.Add(wSocket.Socket);
                }
            }
            return clientSockets;
        }

        /// <summary>
        /// True only if some entry with this name is flagged VDM; an unknown name, or a name
        /// registered only as non-VDM, gives false.
        /// </summary>
        public static bool IsVDM(string programName)
        {
            lock (_LockObject)
            {
                for (int i = 0; i < _Sockets.Count; i++)
                {
                    WorkerSocket wSocket = _Sockets[i];
                    if (wSocket != null && wSocket.IsVDM && wSocket.ProgramName == programName)
                        return true;
                }
            }
            return false;
        }

        public static void ShutdownAll()
        {
            lock (_LockObject)
            {
                for (int i = 0; i < _Sockets.Count; i++)
                {
                    WorkerSocket wSocket = _Sockets[i];
                    try
                    {
                        if (wSocket != null && wSocket.Socket != null)
                        {
                            TraceLogger.Log(
                                String.Format(CultureInfo.CurrentCulture,
                                              "WorkerSocketCollection:ShutdownAll(): Shutting down worker socket associated with program {0}", wSocket.ProgramName),
                                TraceEventType.Information, LogType.Both);
                            // Shutdown and Close sit in separate try blocks, so a failed Shutdown
                            // still lets Close run and one socket's failure does not stop the
                            // loop.
                            try
                            {
                                wSocket.Socket.Shutdown(SocketShutdown.Both);
                            }
                            catch (Exception ex)
                            {
                                TraceLogger.Log(
                                    String.Format(CultureInfo.CurrentCulture,
                                                  "WorkerSocketCollection:ShutdownAll(): Exception in shutting down worker socket associated with program {0} - {1}", wSocket.ProgramName, ex.Message + Environment.NewLine + ex.StackTrace),
                                    TraceEventType.Error, LogType.Both);
                            }
                            try
                            {
                                wSocket.Socket.Close();
                            }
                            catch (Exception ex)
                            {
                                TraceLogger.Log(
                                    String.Format(CultureInfo.CurrentCulture,
                                                  "WorkerSocketCollection:ShutdownAll(): Exception in closing worker socket associated with program {0} - {1}", wSocket.ProgramName, ex.Message + Environment.NewLine + ex.StackTrace),
                                    TraceEventType.Error, LogType.Both);
                            }
                        }
                    }
                    finally
                    {
                        // Nulling the socket marks the entry as unused; the entry itself stays in
                        // the list until the next pass of RemoveUnusedSockets removes it.
                        if (wSocket != null)
                            wSocket.Socket = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each pass holds the lock, closes and removes every entry whose socket is null or reports
        /// not connected, then releases the lock before sleeping.
        /// </summary>
        private static void RemoveUnusedSockets(object data)
        {
            while (true)
            {
                lock (_LockObject)
                {
                    for (int i = 0; i < _Sockets.Count; i++)
                    {
                        WorkerSocket wSocket = _Sockets[i];
                        // Socket.Connected reflects the state as of the last I/O operation, so a
                        // dropped peer may only show up here after a send or receive has failed.
                        if (wSocket == null || wSocket.Socket == null || !wSocket.Socket.Connected)
                        {
                            TraceLogger.Log(
                                String.Format(CultureInfo.CurrentCulture,
                                              "WorkerSocketCollection:RemoveUnusedSockets(): Removing worker socket associated with program {0}", wSocket.ProgramName),
                                TraceEventType.Information, LogType.Both);
                            try
                            {
                                // The null-conditional calls skip entries whose socket ShutdownAll
                                // has already closed and nulled.
                                wSocket.Socket?.Shutdown(SocketShutdown.Both);
                            }
                            catch (Exception ex)
                            {
                                TraceLogger.Log(
                                    String.Format(CultureInfo.CurrentCulture,
                                                  "WorkerSocketCollection:RemoveUnusedSockets(): Exception in shutting down worker socket associated with program {0} - {1}", wSocket.ProgramName, ex.Message + Environment.NewLine + ex.StackTrace),
                                    TraceEventType.Error, LogType.Both);
                            }
                            try
                            {
                                wSocket.Socket?.Close();
                            }
                            catch (Exception ex)
                            {
                                TraceLogger.Log(
                                    String.Format(CultureInfo.CurrentCulture,
                                                  "WorkerSocketCollection:RemoveUnusedSockets(): Exception in closing worker socket associated with program {0} - {1}", wSocket.ProgramName, ex.Message + Environment.NewLine + ex.StackTrace),
                                    TraceEventType.Error, LogType.Both);

                            }
                            finally
                            {
                                wSocket.Socket = null;
                            }
                            _Sockets.RemoveAt(i);
                            // Steps back because RemoveAt shifts the next entry into index i; with
                            // [A, B, C] and B removed at i = 1, C moves to 1, i becomes 0, and the
                            // loop's increment revisits index 1.
                            i--;
                        }
                    }
                }
                // Sleeping outside the lock lets Add and the lookups run during the five-second
                // wait.
                Thread.Sleep(5000);
            }
        }
    }
}
