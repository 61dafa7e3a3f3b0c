/*
 * Asks another component to grant or give back control of an LED matrix over two channels
 * together, a socket message and a COM call. Control first waits for the shared socket client to
 * connect. It then sends the request or release and polls the socket for the matching token.
 * Finally it logs Success, Fail or Connect Fail. Both waits use one static stopwatch, restarted
 * before each loop.
 */
using SetupLibrary;
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace SetupHelper
{
    class Matrix
    {
        public enum ControlType
        {
            Request,
            Release
        }

        private static Stopwatch stopwatch = new Stopwatch();
        private static readonly int connectDelay = 50;
        private static readonly int releaseDelay = 200;
        private static readonly int connectTimeout = 1000;
        private static readonly int releaseTimeout = 4000;

        /// <summary>
        /// The attribute lets the catch below also receive corrupted-state exceptions, such as
        /// access violations raised inside the native COM call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal static void Control(ControlType controlType)
        {
            try
            {
                SocketClient socket = SocketClient.GetInstance();
                socket.Start();
                stopwatch.Restart();
                // Polls every 50 ms for up to 1000 ms; since the check comes before each sleep,
                // the wait can run about one delay past the timeout.
                while (!socket.IsConnection && stopwatch.ElapsedMilliseconds < connectTimeout)
                {
                    Thread.Sleep(connectDelay);
                }
                stopwatch.Stop();
                if (socket.IsConnection)
                {
                    AsRogAuraServiceLib.IServiceMediator serviceMediator = (AsRogAuraServiceLib.ServiceMediator)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("95775DC4-77AA-4E94-8CF6-68267EEF1856")));
                    switch (controlType)
                    {
                        case ControlType.Request:
                            socket.SendToServer(SocketClient.ACMSG_TYPE.ACMSG_GET_LEDMATRIX, "Omni,Request");
                            // The COM call takes 1 to request and 0 to release, with the same
                            // client string as the socket message.
                            serviceMediator.Acquire_ledmatrixControl(1, "Omni");
                            break;
                        case ControlType.Release:
                            socket.SendToServer(SocketClient.ACMSG_TYPE.ACMSG_GET_LEDMATRIX, "Omni,Release");
                            serviceMediator.Acquire_ledmatrixControl(0, "Omni");
                            break;
                    }
                    stopwatch.Restart();
                    // Waits up to 4000 ms in 200 ms steps for the token that matches the control
                    // type; the other token is ignored.
                    while ((((controlType == ControlType.Request) && !socket.RequestToken) || ((controlType == ControlType.Release) && !socket.ReleaseToken)) && stopwatch.ElapsedMilliseconds < releaseTimeout)
                    {
                        Thread.Sleep(releaseDelay);
                    }
                    stopwatch.Stop();
                }
                // Connect Fail means the first wait timed out, in which case neither the message
                // nor the COM call was made.
                Logger.WriteLine(Logger.Loglevel.INFO, "Control Matrix, Type: {0}, Result: {1}", new object[] {
                    controlType,
                    socket.IsConnection ? (((controlType == ControlType.Request && socket.RequestToken) || (controlType == ControlType.Release && socket.ReleaseToken)) ? "Success" : "Fail") : "Connect Fail"
                });
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Control Matrix Error: {0}", new object[] { e.ToString() });
            }
        }
    }
}
