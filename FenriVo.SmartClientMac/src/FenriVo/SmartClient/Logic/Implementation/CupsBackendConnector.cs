/*
 * Serves a Unix domain socket under /private/tmp, whose name includes
 * WindowsIdentity.GetCurrent().Token, for request-reply exchanges with a CUPS backend. The
 * constructor starts an accept loop on the thread pool; each accepted connection carries one UTF-8
 * request, which CupsRequestHandler turns into a reply written back before the connection closes.
 * connectEvent paces the loop: one BeginAccept, then a wait until the callback has taken the
 * connection or disposal signals.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class CupsBackendConnector : Resource, ICupsBackendConnector
    {
        private const int ReadTimeout = 2000;
        private const int WriteTimeout = 2000;

        private static readonly string UdsSocketPathFormat =
            Path.Combine("/private/tmp", "mom_{0}.sock");

        private readonly AutoResetEvent connectEvent = new AutoResetEvent(false);

        [NotNull] private readonly CupsRequestHandler cupsRequestHandler;

        [NotNull]
        private readonly string udsSocketPath =
            string.Format(UdsSocketPathFormat, WindowsIdentity.GetCurrent().Token);

        private Task acceptTask;
        private bool shouldShutdown;

        public CupsBackendConnector([NotNull] CupsRequestHandler cupsRequestHandler)
        {
            this.cupsRequestHandler = cupsRequestHandler;
            Connect();
        }

        /// <summary>
        /// The flag must be set before signalling: the loop rechecks shouldShutdown only after
        /// WaitOne returns, so without Set it would stay blocked until another client connected and
        /// WaitAll would not return.
        /// </summary>
        [UsedImplicitly]
        protected override void DisposeManaged()
        {
            shouldShutdown = true;
            connectEvent.Set();
            Task.WaitAll(acceptTask);
        }

        protected override void DisposeNative()
        {
            File.Delete(udsSocketPath);
        }

        private void Connect()
        {
            acceptTask = Task.Run(() =>
            {
                try
                {
                    // Removes a socket file left from an earlier run, since binding a Unix socket
                    // to an existing path fails.
                    File.Delete(udsSocketPath);

                    Socket serverSocket = new Socket(AddressFamily.Unix, SocketType.Stream, 0);
                    PortedUnixEndPoint unixEndPoint = new PortedUnixEndPoint(udsSocketPath);

                    AsyncCallback asyncCallback = AcceptCallback;

                    serverSocket.Bind(unixEndPoint);
                    serverSocket.Listen(1);

                    while (!shouldShutdown)
                    {
                        connectEvent.Reset();
                        serverSocket.BeginAccept(asyncCallback, serverSocket);
                        connectEvent.WaitOne();
                    }
                }
                catch (Exception)
                {
                    // Any setup or accept failure ends the loop without faulting the task, so
                    // DisposeManaged's wait still returns.
                    File.Delete(udsSocketPath);
                }
            });
        }

        private void AcceptCallback(IAsyncResult result)
        {
            try
            {
                Socket serverSocket = result.AsyncState as Socket;
                using (Socket clientSocket = serverSocket.EndAccept(result))
                {
                    // Signalled right after the accept, so the loop can accept the next client
                    // while this one is still being served.
                    connectEvent.Set();
                    using (NetworkStream stream = new NetworkStream(clientSocket, true))
                    {
                        string strRequest = ReadStream(stream);
                        string strResponse = cupsRequestHandler.HandleRequest(strRequest);
                        WriteResponse(stream, strResponse);
                    }
                }
            }
            catch (Exception)
            {
                // A failed connection ends only that connection.
            }
        }

        /// <summary>
        /// Reads in 2048-byte chunks and treats a chunk shorter than 2048 bytes as the end.
        /// Example: 5000 bytes arriving as 2048, 2048 and 904 end after the third read; exactly
        /// 4096 bytes end only when a further read returns fewer, such as 0 when the peer closes.
        /// </summary>
        private string ReadStream(Stream stream)
        {
            string strRequest = string.Empty;
            bool shouldStopReading = false;

            while (!shouldStopReading)
            {
                byte[] buffer = new byte[2048 + 36];

                int count = stream.Read(buffer, 0, 2048);

                if (count < 2048)
                {
                    strRequest += Encoding.UTF8.GetString(buffer, 0, count);
                    shouldStopReading = true;
                }
                else
                {
                    strRequest += Encoding.UTF8.GetString(buffer, 0, count);
                }
            }

            return strRequest;
        }

        /// <summary>
        /// A null reply makes GetBytes throw, which is swallowed here along with write errors, so
        /// the client then receives no bytes.
        /// </summary>
        private void WriteResponse(Stream stream, string strResponse)
        {
            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(strResponse);
                stream.Write(buffer, 0, buffer.Length);
                stream.Flush();
            }
            catch
            {
                // ignore
            }
        }
    }
}
