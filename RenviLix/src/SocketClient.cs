/*
 * Keeps a TCP session to a local service on the loopback address and exchanges framed messages
 * with it: an 8-byte header carrying signature, version, sender, type and body length, then the
 * body. Start runs a background loop that connects with retries, sends a version string and two
 * queries, and sends each received frame to a handler chosen from a table keyed by message type;
 * the handlers update the shared view model. A watcher closes the socket when no reply arrives in
 * time, which forces a reconnect. After repeated misses or a long connect failure, the loop pauses
 * on IsExit until a registry monitor reports a change. IsConnection, IsExit, IsResponse and
 * RetryWaitResponse are shared by the loop, the watcher and the UI-thread event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using RegistryUtils;
using System.Threading;

namespace RenviLix
{
    /// <summary>
    /// A Form, so registry monitor events can be moved onto the UI thread with InvokeRequired and
    /// BeginInvoke; the constructor is private, so the instance comes from GetInstance.
    /// </summary>
    public class SocketClient : Form
    {

        /// <summary>
        /// Milliseconds. This is the base wait for a reply after connecting, scaled by
        /// RetryWaitResponse in WaitResponseACS, and also the pause after a session ends before the
        /// loop tries again.
        /// </summary>
        private readonly int TimeoutWaitReponse = 3000;
        /// <summary>
        /// Count of reply timeouts in a row after which ConnectACService stops reconnecting and
        /// hands over to the registry monitor.
        /// </summary>
        private readonly int MaxRetryWaitResponse = 6;

        /// <summary>
        /// Set only after Connect succeeds; while it is false, SendBodyToServer drops frames and
        /// WaitResponseACS returns at once.
        /// </summary>
        private bool IsConnection = false;
        /// <summary>
        /// While true, the connection loop idles in SpinUntil; the give-up paths set it, and the
        /// registry handlers or a read failure clear it.
        /// </summary>
        private bool IsExit = false;
        /// <summary>
        /// Cleared before the opening requests of each session and set by the version, support and
        /// status handlers; WaitResponseACS polls it.
        /// </summary>
        private bool IsResponse = false;
        /// <summary>
        /// Sessions in a row that got no reply in time; reset on a reply or on giving up.
        /// </summary>
        private int RetryWaitResponse = 0;

        /// <summary>
        /// Replaced for each connection attempt; the loop disposes it and sets it to null once the
        /// attempt returns.
        /// </summary>
        private Socket clientSocket = null;

        public string FwSupport;
        public string FwStatus;

        private RegistryMonitor registrySwitchMonitor = null;

        RegistryMonitor.StringEventArgs lastRegistryEventArgs = new RegistryMonitor.StringEventArgs(string.Empty);
        /// <summary>
        /// Expected to be assigned before Start, since the handlers and the read-failure path write
        /// to it without a null check.
        /// </summary>
        public MainWindowViewModel mainWindowViewModel_this;

        static SocketClient self = null;

        private string s_body;

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static SocketClient GetInstance()
        {
            if (self == null)
            {
                self = new SocketClient();
            }

            return self;
        }

        /// <summary>
        /// Each value travels as the single ContentType byte of the header, so every member fits in
        /// a byte.
        /// </summary>
        public enum ACMSG_TYPE : byte
        {
            MSG_TYPE_UNKNOWN = 0,
            MSG_TYPE_ACS_VERSION = 0x1,
            MSG_TYPE_SAVE_APPLY = 0x2,
            MSG_TYPE_SAVE_APPLY_END = 0x3,
            MSG_TYPE_XML_RENAME = 0x4,
            MSG_TYPE_XML_DELETE = 0x5,
            MSG_TYPE_AUDIO_DEVICE_CHANGE = 0x30,
            MSG_TYPE_DISPLAY_CHANGE = 0x31,
            MSG_TYPE_INIT_AURASERVICE_SOCKET = 0x50,
            MSG_TYPE_DESTROY_AURASERVICE_SOCKET = 0x51,
            MSG_TYPE_DEV_PREVIEW_INFO = 0x52,
            MSG_TYPE_SET_LED_COLOR = 0x53,
            MSG_TYPE_START_PREVIEW = 0x54,
            MSG_TYPE_STOP_PREVIEW = 0x55,
            MSG_TYPE_END_PREVIEW = 0x56,
            MSG_TYPE_LS_CONNECTION_CLOSE = 0x57,
            MSG_TYPE_DEVICE_PREVIEW_INFO_AC_GEN2_SUPPORT = 0x58,
            MATRIX_FW_SUPPORT = 0xa0,
            MATRIX_FW_STATUS = 0xa1,
            MATRIX_APPLY = 0xa2,
            MATRIX_ENABLE_SWITCH = 0xa3,
            ACMSG_RGB_MATRIX_DEVICE = 0xa4,
            ACMSG_SWITCH_EXTERNAL_APP_ON_ACTIVATE_APP = 0xa5,
            ACMSG_CONFIRM_EFFECT_READ = 0xa6,
            AI_START_RECORD_ASSET = 0xa7,
            MSG_TYPE_LS_TIMEOUT = 0xFF,
        }

        /// <summary>
        /// Sequential layout with no padding gives 1+1+1+1+4 = 8 bytes, matching HeaderSize; this
        /// is what ConvertStructToBuffer copies out and what ReadMessageFromACS reads in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private class Header
        {
            /// <summary>
            /// Byte offsets into a received header; the implicit values put ContentSize at offset
            /// 4.
            /// </summary>
            private enum HEADER_STRUCT
            {
                Signature = 0,
                Version, Sender, ContentType, ContentSize, Zero = 6
            }
            public readonly byte Signature;
            public readonly byte Version;
            public readonly byte Sender;
            public readonly byte ContentType;
            public readonly Int32 ContentSize;

            /// <summary>
            /// Builds an outgoing header stamped with this client's signature, version and sender
            /// byte.
            /// </summary>
            public Header(ACMSG_TYPE type, int size)
            {
                Signature = SIGNATURE;
                Version = VERSION;
                Sender = SENDER_CLIENT_A;
                ContentType = (byte)type;
                ContentSize = size;
            }

            /// <summary>
            /// Parses the first 8 bytes of a received frame; ContentSize is read as an Int32 at
            /// offset 4 in the machine's byte order.
            /// </summary>
            public Header(byte[] b_arr)
            {
                Signature = b_arr[(int)HEADER_STRUCT.Signature];
                Version = b_arr[(int)HEADER_STRUCT.Version];
                Sender = b_arr[(int)HEADER_STRUCT.Sender];
                ContentType = b_arr[(int)HEADER_STRUCT.ContentType];
                ContentSize = BitConverter.ToInt32(b_arr, (int)HEADER_STRUCT.ContentSize);
            }
        }

        public class Message
        {
            public ACMSG_TYPE What;
            public byte[] Body;

            /// <summary>
            /// A null body becomes an empty array, so handlers can decode Body without a null
            /// check; ReadMessageFromACS passes null for frames with no body.
            /// </summary>
            public Message(ACMSG_TYPE what, byte[] body)
            {
                What = what;
                Body = body ?? new byte[0];
            }
        }

        private delegate void MsgCallback(Message msg);

        private readonly MsgCallback EmptyMsgCallback = _ => { };
        /// <summary>
        /// Bytes in a frame header; must equal the marshalled size of Header.
        /// </summary>
        private static readonly int HeaderSize = 8;
        private static readonly byte SIGNATURE = 0xAC;
        private static readonly byte VERSION = 1;
        private static readonly byte SENDER_CLIENT_A = 0xA1;

        /// <summary>
        /// Maps message types to handlers; the read loop drops received types that have no entry,
        /// without logging them.
        /// </summary>
        private IDictionary<ACMSG_TYPE, MsgCallback> commandProcessTable = new Dictionary<ACMSG_TYPE, MsgCallback>();

        /// <summary>
        /// Registers the five handled types; Dictionary.Add throws if a type is added twice.
        /// </summary>
        SocketClient()
        {
            commandProcessTable.Add(ACMSG_TYPE.MSG_TYPE_ACS_VERSION, new MsgCallback(Process_Version));
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_FW_SUPPORT, new MsgCallback(Matrix_FWSupport));
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_FW_STATUS, new MsgCallback(Matrix_FWStatus));
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_APPLY, new MsgCallback(Matrix_Apply));
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_ENABLE_SWITCH, new MsgCallback(Matrix_Enable_Switch));
        }

        /// <summary>
        /// Runs the connection loop on a BackgroundWorker thread and returns at once.
        /// </summary>
        public void Start()
        {
            BackgroundWorker bg = new BackgroundWorker();
            bg.DoWork += ACSConnnectionLoop;
            bg.RunWorkerAsync();
        }

        /// <summary>
        /// Never returns: each pass runs one full connect-and-read session to completion, then
        /// blocks while IsExit is true.
        /// </summary>
        private void ACSConnnectionLoop(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if(!IsExit)
                {
                    try
                    {
                        // Wait blocks this worker thread until the session ends, so this loop runs
                        // only one session at a time.
                        ConnectACService(null, null).Wait();
                    }
                    finally
                    {
                        // Runs even if the session throws, so the next pass always starts from a
                        // fresh socket.
                        clientSocket?.Dispose();
                        clientSocket = null;
                    }
                }

                // Returns at once when IsExit is false; otherwise spins until a registry handler
                // or the read-failure path clears it.
                SpinWait.SpinUntil(() => !IsExit);
            }
        }

        /// <summary>
        /// Runs one session: give up if there were too many reply timeouts, else connect, send the
        /// opening requests, start the reply watcher and read frames until the socket fails, then
        /// pause for TimeoutWaitReponse. The early returns inside the try skip that pause.
        /// </summary>
        private async Task ConnectACService(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Reached after six sessions in a row that WaitResponseACS closed for lack of a
                // reply; the loop then idles until the registry monitor fires.
                if (RetryWaitResponse == MaxRetryWaitResponse)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Wait Response from AC Fail, Retry: {0}, Start Monitor ACService Registry", RetryWaitResponse);
                    RetryWaitResponse = 0;
                    IsExit = true;
                    StartTrackingACServiceConnectChange();

                    return;
                }

                IsConnection = false;
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Retries until connected or for about five minutes; on timeout it sets IsExit
                // itself and leaves IsConnection false.
                await connectToACS();

                if (!IsConnection)
                {
                    return;
                }

                OnAcConnected(null);

                // Cleared before sending, so the watcher counts only replies that arrive in this
                // session.
                IsResponse = false;

                // Strings are sent as UTF-16, so "1.0.4" makes a 10-byte body and an 18-byte
                // frame; the empty strings give header-only frames of 8 bytes.
                SendToServer(ACMSG_TYPE.MSG_TYPE_ACS_VERSION, "1.0.4");
                SendToServer(ACMSG_TYPE.MATRIX_FW_SUPPORT, "");

                SendToServer(ACMSG_TYPE.MATRIX_FW_STATUS, "");

                // Not awaited: the watcher runs beside the blocking read loop and closes the
                // socket if no reply comes.
                Task.Run(() => WaitResponseACS());

                while (true)
                {
                    Message msg;

                    try
                    {
                        // Blocks until a whole frame is read; it throws when the service closes
                        // the connection or the watcher closes the socket.
                        msg = ReadMessageFromACS();
                    }
                    catch (Exception ex)
                    {

                        // Any read failure marks the matrix feature unavailable in the view model
                        // and clears IsExit, so the outer loop reconnects after the delay.
                        mainWindowViewModel_this.isLedMatrix = false;
                        mainWindowViewModel_this.ApplyEffectStatus =  STATUS_Renew.DISABLE_NOT_LED_SUPPORT;
                        IsExit = false;
                        Logger.WriteLog(LogType.ERROR_LOG, "AC Connection Closed, Reason: {0}", ex.Message);

                        break;
                    }

                    // Null means the header's signature did not match; the frame is skipped and
                    // the next 8 bytes are read as a header.
                    if (msg != null)
                    {
                        if (commandProcessTable.TryGetValue(msg.What, out MsgCallback callback))
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "Receive Message From AC, Type: {0}, Message: {1}", msg.What, ASCIIEncoding.ASCII.GetString(msg.Body));
                            try
                            {
                                // Handler errors are logged and do not end the session.
                                callback.Invoke(msg);
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLog(LogType.ERROR_LOG, "Process Received Message Fail, Error: {0}", ex.ToString());
                            }
                        }
                    }
                }

                IsConnection = false;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "ConnectACService Fail, Error: {0}", ex.ToString());
            }

            // Reached after the read loop ends or the session throws, so reconnects are spaced by
            // 3000 ms.
            await Task.Delay(TimeoutWaitReponse);

        }

        /// <summary>
        /// Connects to port 13031 on the loopback address, retrying with waits, and sets
        /// IsConnection on success.
        /// </summary>
        private async Task connectToACS()
        {
            int PORT = 13031;
            IPAddress IP = IPAddress.Parse("127.0.0.1");
            IPEndPoint ipe = new IPEndPoint(IP, PORT);

            // Counts failed attempts; the first six failures wait 10000 ms each, later ones 60000
            // ms.
            int retryCount = 1;
            // Started at each attempt and stopped after each wait, so it sums the attempts and
            // waits. Example: six failures take about 60 s, then failures 7 to 10 add 60 s each
            // and reach 300000 ms; lastRetry is set then, and the 11th failure ends the loop.
            Stopwatch stopWatch = new Stopwatch();
            bool lastRetry = false;

            while (!IsConnection)
            {
                stopWatch.Start();

                int isContinue = 0;

                try
                {
                    // Synchronous connect on the socket that ConnectACService created; every
                    // failure is caught and counted the same way.
                    clientSocket.Connect(ipe);
                }
                catch (Exception)
                {
                    isContinue = 1;
                }

                if (isContinue == 1)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "AC Connection Fail, Retry: {0}, LastRetry: {1}", retryCount, lastRetry);
                    // Set only once the time budget is spent, so the attempt after that is the
                    // final one and breaks without waiting.
                    if (lastRetry)
                    {
                        break;
                    }

                    if (retryCount <= 6)
                    {
                        await Task.Delay(10000); // wait for 10000 ms
                    }
                    else
                    {
                        await Task.Delay(60000); // wait for 60000 ms
                    }

                    stopWatch.Stop();

                    ++retryCount;

                    // try for maximum 5Mins
                    if (stopWatch.ElapsedMilliseconds >= 300000)
                    {
                        lastRetry = true;
                    }

                    continue;
                }

                IsConnection = true;
                Logger.WriteLog(LogType.TRACE_LOG, "AC Connection Success");
                return;
            }

            // Reached only through the break; with IsExit set, the outer loop stays idle until the
            // registry monitor fires.
            Logger.WriteLog(LogType.ERROR_LOG, "AC Connection Fail, Timeout: {0}, Start Monitor ACService Registry", stopWatch.ElapsedMilliseconds);
            IsExit = true;
            StartTrackingACServiceConnectChange();
        }

        /// <summary>
        /// Runs on the thread pool once per session and gives the service a growing time to answer
        /// any of the opening requests.
        /// </summary>
        private void WaitResponseACS()
        {
            if(!IsConnection)
            {
                return;
            }
            // The socket of the connection this watcher was started for.
            Socket socket = clientSocket;

            // Waits longer after each miss: 3000 ms with no misses, 9000 ms after two, up to 18000
            // ms after five; a sixth miss makes ConnectACService give up on its next call.
            int timeout = TimeoutWaitReponse * (RetryWaitResponse + 1);
            if (SpinWait.SpinUntil(() => IsResponse == true, timeout))
            {
                RetryWaitResponse = 0;
                return;
            }
            // A later connection has replaced this one and is watched on its own.
            if (socket != clientSocket)
            {
                return;
            }

            Logger.WriteLog(LogType.ERROR_LOG, "No Response from AC, Timeout: {0}", timeout);
            ++RetryWaitResponse;

            // Closing makes the blocked Receive in the read loop throw, which ends the session and
            // leads to a reconnect.
            socket?.Close();
        }

        /// <summary>
        /// Raised after each successful connect and before any request is sent, from the session
        /// rather than the UI thread.
        /// </summary>
        public event EventHandler AcConnected;

        protected virtual void OnAcConnected(EventArgs e)
        {
            AcConnected?.Invoke(this, e);
        }

        //handle message coming
        void Process_Version(Message msg)
        {
            IsResponse = true;
            s_body = Encoding.ASCII.GetString(msg.Body);
        }

        /// <summary>
        /// A body of "1" means supported and turns the matrix flags on; any other text turns the
        /// matrix off and sets the status that disables applying.
        /// </summary>
        public void Matrix_FWSupport(Message msg)
        {
            IsResponse = true;
            s_body = Encoding.ASCII.GetString(msg.Body);
            FwSupport = s_body;

            if (FwSupport == null)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Invalid Fw Support");

            }
            else if (FwSupport != "1")
            {
                mainWindowViewModel_this.isLedMatrix = false;

                mainWindowViewModel_this.ApplyEffectStatus = STATUS_Renew.DISABLE_NOT_LED_SUPPORT;

                Logger.log_trace("Fw not Support Matrix", MethodBase.GetCurrentMethod());
            }
            else
            {
                mainWindowViewModel_this.isLedMatrix = true;
                mainWindowViewModel_this.isSupportMatrix = true;

                Logger.log_trace("Fw Support Matrix", MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// A body of "1" means the switch is on. When it is off and the matrix is supported, an
        /// active effect is stopped and remembered in wasApplyEffect; when it is back on, a running
        /// or remembered effect is resumed and redrawn.
        /// </summary>
        private void Matrix_FWStatus(Message msg)
        {
            IsResponse = true;
            s_body = Encoding.ASCII.GetString(msg.Body);
            FwStatus = s_body;

            if (FwStatus == null)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Invalid Fw Status");
            }
            else if (FwStatus != "1")
            {
                mainWindowViewModel_this.AnimationHandler_Character_Matrix.matrixHelper.isLedSwitch = false;
                if (mainWindowViewModel_this.isLedMatrix)
                {
                    mainWindowViewModel_this.ApplyEffectStatus = STATUS_Renew.DISABLE_LED_SWITCH;

                    if (mainWindowViewModel_this.isApplyEffect)
                    {
                        mainWindowViewModel_this.isApplyEffect = false;
                        mainWindowViewModel_this.wasApplyEffect = true;
                    }
                }

                Logger.log_trace("Fw Status OFF", MethodBase.GetCurrentMethod());
            }
            else
            {
                mainWindowViewModel_this.AnimationHandler_Character_Matrix.matrixHelper.isLedSwitch = true;
                if (mainWindowViewModel_this.isLedMatrix)
                {
                    mainWindowViewModel_this.ApplyEffectStatus = STATUS_Renew.CAN_APPLY;

                    if(mainWindowViewModel_this.wasApplyEffect || mainWindowViewModel_this.isApplyEffect)
                    {
                        mainWindowViewModel_this.wasApplyEffect = false;
                        mainWindowViewModel_this.isApplyEffect = true;

                        // Original matrix state, but there is no refresh action before, so as ReloadProfile, need to reload on here.
                        mainWindowViewModel_this.AnimationHandler_Character_Matrix.matrixHelper.ShowMatrix(null, null);
                    }
                }
                
                Logger.log_trace("Fw Status ON", MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Replies of these two types are only decoded; they do not count as a response for the
        /// watcher.
        /// </summary>
        private void Matrix_Apply(Message msg)
        {
            s_body = Encoding.ASCII.GetString(msg.Body);
        }

        private void Matrix_Enable_Switch(Message msg)
        {
            s_body = Encoding.ASCII.GetString(msg.Body);
        }

        /// <summary>
        /// Sends a header-only frame with ContentSize 0.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Send Message to AC, type: {0}", type);

            SendBodyToServer(type, new byte[0]);
        }

        /// <summary>
        /// The body is the 4 bytes of val in the machine's byte order, giving a 12-byte frame.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type, int val)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Send Message to AC, type: {0}, val: {1}", type, val);

            byte[] valInByte = BitConverter.GetBytes(val);

            SendBodyToServer(type, valInByte);
        }

        public void SendToServer(ACMSG_TYPE type, string request)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Send Message to AC, type: {0}, request: {1}", type, request);

            byte[] requestInByte = Encoding.Unicode.GetBytes(request);

            SendBodyToServer(type, requestInByte);
        }

        /// <summary>
        /// The body is the 4 value bytes followed by UTF-16 text; for example, val 1 and "ab" give
        /// 4+4 = 8 body bytes.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type, int val, string request)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Send Message to AC, type: {0}, val: {1}, request: {2}", type, val, request);

            byte[] valInByte = BitConverter.GetBytes(val);
            byte[] requestInByte = Encoding.Unicode.GetBytes(request);
            byte[] body = valInByte.Concat(requestInByte).ToArray();

            SendBodyToServer(type, body);
        }

        /// <summary>
        /// While not connected, frames are dropped with an error log, so the sends in
        /// ConnectACService go out only after connectToACS succeeds.
        /// </summary>
        private void SendBodyToServer(ACMSG_TYPE type, byte[] body)
        {
            if (!IsConnection)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Send Message to AC Fail, Reason: Not Connected");
                return;
            }

            Header hr = new Header(type, body.Length);
            // Puts the 8 marshalled header bytes before the body and sends the whole frame in one
            // call.
            byte[] frame = ConvertStructToBuffer(ref hr).Concat(body).ToArray();
            SendMsgToServer(frame);
        }

        void SendMsgToServer(byte[] buffer)
        {
            // Blocking send on the current socket; exceptions reach the caller.
            clientSocket.Send(buffer);
        }

        /// <summary>
        /// Marshals obj into unmanaged memory and copies the bytes back, which yields its native
        /// layout; for Header that is 8 bytes.
        /// </summary>
        static private byte[] ConvertStructToBuffer<T>(ref T obj)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] buffer = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(obj, ptr, true);
            Marshal.Copy(ptr, buffer, 0, size);
            Marshal.FreeHGlobal(ptr);
            return buffer;
        }

        /// <summary>
        /// Reads one frame: exactly HeaderSize bytes, then ContentSize bytes when positive; returns
        /// null on a wrong signature.
        /// </summary>
        private Message ReadMessageFromACS()
        {
            byte[] headerBuffer = new byte[HeaderSize];
            ReceiveAll(headerBuffer);

            Header hr = new Header(headerBuffer);
            if (hr.Signature != SIGNATURE)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "AC Signature Invalid: {0}", hr.Signature);

                return null;
            }

            byte[] bodyBuffer = null;
            // A zero or negative size reads no body, and Message turns the null into an empty
            // array.
            if (hr.ContentSize > 0)
            {
                bodyBuffer = new byte[hr.ContentSize];
                ReceiveAll(bodyBuffer);
            }

            return new Message((ACMSG_TYPE)hr.ContentType, bodyBuffer);
        }

        /// <summary>
        /// Receives until the buffer is full, since TCP may deliver a frame in several pieces. A
        /// Receive of 0 bytes means the service has closed the connection and throws, which ends
        /// the read loop so that it reconnects.
        /// </summary>
        private void ReceiveAll(byte[] buffer)
        {
            for (int received = 0, count; received < buffer.Length; received += count)
            {
                if ((count = clientSocket.Receive(buffer, received, buffer.Length - received, SocketFlags.None)) == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
            }
        }

        /// <summary>
        /// Watches a registry key under HKEY_LOCAL_MACHINE; its change or error events clear IsExit
        /// and so resume the connection loop.
        /// </summary>
        private void StartTrackingACServiceConnectChange()
        {
            try
            {
                registrySwitchMonitor = new RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\BRIVERIA\\AURA Plugin Socket Server\\");
                registrySwitchMonitor.RegChanged += new EventHandler(ACServiceRegChanged);
                registrySwitchMonitor.Error += new ErrorEventHandler(ACServiceRegistryError);
                // If starting fails, the error is only logged and IsExit stays set.
                registrySwitchMonitor.Start();

                Logger.WriteLog(LogType.TRACE_LOG, "Start Tracking ACService Connect Change");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "StartTrackingMatrixChange Fail, Error: {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Runs on the UI thread first, then clears IsExit so the loop's SpinUntil returns, and
        /// tears the monitor down; a new one is made the next time the loop gives up.
        /// </summary>
        private void ACServiceRegChanged(Object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new EventHandler(ACServiceRegChanged), new[] { sender, e });
                    return;
                }

                lastRegistryEventArgs = (RegistryMonitor.StringEventArgs)e;
                Logger.WriteLog(LogType.TRACE_LOG, "ACService Connect Changed, Start Connect");

                IsExit = false;

                // Stop the monitor
                StopACServiceRegistryMonitor();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "ACServiceRegChanged Fail, Error: {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Follows the same path as a change, after logging the error.
        /// </summary>
        private void ACServiceRegistryError(Object sender, ErrorEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new ErrorEventHandler(ACServiceRegistryError), new[] { sender, e });
                    return;
                }

                Logger.WriteLog(LogType.ERROR_LOG, "Tracking ACService Connect Fail, Error: {0}", e.ToString());

                // With no monitor left to clear IsExit, the connection loop tries again itself.
                IsExit = false;

                // Stop the monitor
                StopACServiceRegistryMonitor();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "ACServiceRegistryError Fail, Error: {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Unsubscribing with new delegate objects works because delegates compare by target and
        /// method; clearing the field lets StartTrackingACServiceConnectChange create a fresh
        /// monitor.
        /// </summary>
        private void StopACServiceRegistryMonitor()
        {
            try
            {
                if (registrySwitchMonitor != null)
                {
                    registrySwitchMonitor.Stop();
                    registrySwitchMonitor.RegChanged -= new EventHandler(ACServiceRegChanged);
                    registrySwitchMonitor.Error -= new ErrorEventHandler(ACServiceRegistryError);
                    registrySwitchMonitor = null;
                }

                Logger.WriteLog(LogType.TRACE_LOG, "Stop Tracking ACService Connect Change");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "StopACServiceRegistryMonitor Fail, Error: {0}", ex.ToString());
            }

        }
    }
}
