/*
 * Keeps a TCP client connection to a local service on a background worker, frames requests with an
 * 8-byte header and hands received frames to registered handlers. Start launches
 * ACSConnnectionLoop, which calls ConnectACService over and over. ConnectACService opens a fresh
 * socket, retries the connect through ConnectToACS, sends three opening queries and then blocks
 * reading frames until a read fails; the socket is then disposed and the loop reconnects.
 * IsConnection, ConnectStatus, RequestToken and ReleaseToken are written by the worker thread and
 * read by other code. The SendToServer overloads build a body, prepend a Header marshalled to
 * bytes and write the frame on the same socket.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SetupHelper
{
    /// <summary>
    /// A single instance, reached through GetInstance because the constructor is private; the
    /// constructor registers handlers for five message types.
    /// </summary>
    public class SocketClient : Form
    {
        /// <summary>
        /// Byte values carried in the header's ContentType field. Only five have handlers in
        /// commandProcessTable; frames of any other type are read and then dropped.
        /// </summary>
        public enum ACMSG_TYPE : byte
        {
            MSG_TYPE_UNKNOWN = 0x00,
            MSG_TYPE_ACS_VERSION = 0x01,
            MSG_TYPE_SAVE_APPLY = 0x02,
            MSG_TYPE_SAVE_APPLY_END = 0x03,
            MSG_TYPE_XML_RENAME = 0x04,
            MSG_TYPE_XML_DELETE = 0x05,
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
            MATRIX_FW_SUPPORT = 0xA0,
            MATRIX_FW_STATUS = 0xA1,
            MATRIX_APPLY = 0xA2,
            MATRIX_ENABLE_SWITCH = 0xA3,
            ACMSG_GET_LEDMATRIX = 0xA4,
            MSG_TYPE_LS_TIMEOUT = 0xff,
        }

        /// <summary>
        /// Equals the marshalled size of Header: four single bytes plus a 4-byte int with Pack = 1,
        /// so every frame starts with exactly 8 bytes.
        /// </summary>
        static readonly int HeaderSize = 8;
        // Configurable Parameters
        static readonly byte SIGNATURE = 0xAC;
        /// <summary>
        /// Written into every outgoing header. Incoming headers are checked only against SIGNATURE,
        /// not against this value or the sender byte.
        /// </summary>
        static readonly byte VERSION = 0x01;
        static readonly byte SENDER_CLIENT_A = 0xA1;

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declaration order with no padding,
        /// so ConvertStructToBuffer yields the wire bytes directly: offset 0 signature, 1 version,
        /// 2 sender, 3 content type, 4 to 7 body length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class Header
        {
            public readonly byte Signature;
            public readonly byte Version;
            public readonly byte Sender;
            public readonly byte ContentType;
            public readonly int ContentSize;

            /// <summary>
            /// Builds an outgoing header; size is the body length in bytes, for example 10 for the
            /// UTF-16 string "1.0.4".
            /// </summary>
            public Header(ACMSG_TYPE type, int size)
            {
                this.Signature = SIGNATURE;
                this.Version = VERSION;
                this.Sender = SENDER_CLIENT_A;
                this.ContentType = (byte)type;
                this.ContentSize = size;
            }

            /// <summary>
            /// Parses a received header. The array must hold at least 8 bytes, because BitConverter
            /// reads four bytes from offset 4 in the machine's byte order.
            /// </summary>
            public Header(byte[] b_arr)
            {
                this.Signature = b_arr[(int)HEADER_STRUCT.Signature];
                this.Version = b_arr[(int)HEADER_STRUCT.Version];
                this.Sender = b_arr[(int)HEADER_STRUCT.Sender];
                this.ContentType = b_arr[(int)HEADER_STRUCT.ContentType];
                this.ContentSize = BitConverter.ToInt32(b_arr, (int)HEADER_STRUCT.ContentSize);
            }

            /// <summary>
            /// Byte offsets into the header; ContentSize follows ContentType implicitly at 4.
            /// </summary>
            enum HEADER_STRUCT
            {
                Signature = 0,
                Version,
                Sender,
                ContentType,
                ContentSize,
                Zero = 6,
            }
        }

        /// <summary>
        /// A decoded frame: the type taken from the header plus the body bytes.
        /// </summary>
        public class Message
        {
            public ACMSG_TYPE What;
            public byte[] Body;
            public Message(ACMSG_TYPE what, byte[] body)
            {
                What = what;
                // Body is never null, so handlers and the receive log can decode it without a
                // check; an empty body decodes to an empty string.
                Body = body == null ? new byte[] { } : body;
            }
        }

        /// <summary>
        /// Set true only after a successful connect and cleared before each new attempt;
        /// SendBodyToServer refuses to send while it is false.
        /// </summary>
        public bool IsConnection = false;
        private Socket clientSocket;
        /// <summary>
        /// Ends ACSConnnectionLoop when true. ConnectToACS sets it once its retry window runs out,
        /// and a read failure sets it false so the loop reconnects.
        /// </summary>
        private bool _isExit = false;
        /// <summary>
        /// Maps a received message type to its handler; filled once in the constructor.
        /// </summary>
        private IDictionary<ACMSG_TYPE, MsgCallback> commandProcessTable = new Dictionary<ACMSG_TYPE, MsgCallback>();
        delegate void MsgCallback(Message msg);
        private const int ConnectRetryDelay = 5000;//msec
        /// <summary>
        /// Within this class only -1 (before each attempt and after a lost connection) and 1 (after
        /// connect) are assigned.
        /// </summary>
        public int ConnectStatus = -1; //-1 init value, 0 fail, 1 success
        public string FwSupport = null;
        public string FwStatus = null;
        /// <summary>
        /// Set by Matrix_Apply when the reply text matches exactly; nothing in this class clears
        /// either flag.
        /// </summary>
        public bool RequestToken = false;
        public bool ReleaseToken = false;

        private static SocketClient self;
        /// <summary>
        /// Creates the single instance on the first call and returns that same instance on later
        /// calls.
        /// </summary>
        public static SocketClient GetInstance()
        {
            if (self == null)
            {
                self = new SocketClient();
            }
            return self;
        }

        private SocketClient()
        {
            commandProcessTable.Add(ACMSG_TYPE.MSG_TYPE_ACS_VERSION, Process_Version);
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_FW_SUPPORT, Matrix_FWSupport);
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_FW_STATUS, Matrix_FWStatus);
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_APPLY, Matrix_Apply);
            commandProcessTable.Add(ACMSG_TYPE.MATRIX_ENABLE_SWITCH, Matrix_Enable_Switch);
        }

        /// <summary>
        /// Runs the connection loop on a BackgroundWorker thread, so the caller returns at once.
        /// </summary>
        public void Start()
        {
            System.ComponentModel.BackgroundWorker bwACConnection = new System.ComponentModel.BackgroundWorker();
            bwACConnection.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ACSConnnectionLoop);
            bwACConnection.RunWorkerAsync();
        }

        #region ConnectServer
        /// <summary>
        /// Blocks the worker thread for each connection session. The finally disposes that
        /// session's socket whether the session ended by a failed connect, a read error or an
        /// exception, and the next pass creates a new socket.
        /// </summary>
        private void ACSConnnectionLoop(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            while (!_isExit)
            {
                try
                {
                    this.ConnectACService(null, null).Wait();
                }
                finally
                {
                    clientSocket.Dispose();
                }
            }
        }

        /// <summary>
        /// One connection session: creates a new socket, connects, sends the version query with a
        /// UTF-16 string body plus two empty-body queries, then reads. It returns when the connect
        /// fails or a read throws; other exceptions are logged and swallowed so the outer loop can
        /// go on.
        /// </summary>
        private async Task ConnectACService(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Status is reset before each attempt so readers do not see the previous session
                // as still connected.
                IsConnection = false;
                ConnectStatus = -1;
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                await ConnectToACS();
                // ConnectToACS gave up after its retry window and has set _isExit, so the outer
                // loop stops after this return.
                if (!IsConnection)
                {
                    return;
                }

                //Step 1. Ask the version info, let the connect client understand the AC service is alive
                SendToServer(ACMSG_TYPE.MSG_TYPE_ACS_VERSION, "1.0.4");

                //Step 2. Get Matrix display FW Support
                SendToServer(ACMSG_TYPE.MATRIX_FW_SUPPORT);

                //Step 3. Get Matrix display FW Status
                SendToServer(ACMSG_TYPE.MATRIX_FW_STATUS);

                //Step 4. Listen message from A-C-S
                while (true)
                {
                    Message msg = null;
                    // Any receive error ends the session, including the peer closing (ReceiveAll
                    // throws on a 0-byte read). _isExit stays false, so ACSConnnectionLoop
                    // reconnects.
                    try
                    {
                        msg = ReadMessageFromACS();
                    }
                    catch (Exception ex)
                    {
                        _isExit = false;
                        SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "AC Connection Closed, Error: {0}", ex.ToString());
                        break; //error while reading msg, reconnect
                    }
                    // A null message means a bad signature; that frame is skipped and reading
                    // continues.
                    if (msg != null)
                    {
                        MsgCallback processCallback;
                        // Types with no registered handler are dropped without logging.
                        if (commandProcessTable.TryGetValue(msg.What, out processCallback))
                        {
                            // An exception from a handler is logged, and the loop keeps reading.
                            try
                            {
                                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.INFO, "Receive Message From AC, Type: {0}, Message: {1}", msg.What, Encoding.ASCII.GetString(msg.Body));
                                processCallback(msg);
                            }
                            catch (Exception ex)
                            {
                                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Invoke Handler Fail, Error: {0}", ex.ToString());
                            }
                        }
                    }
                }
                // Reached only after a read failure breaks out of the loop.
                IsConnection = false;
                ConnectStatus = -1;
            }
            catch (Exception ex)
            {
                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "ConnectACService Fail, Error: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Tries the fixed loopback endpoint until it connects or about 10 seconds of attempts have
        /// passed. The stopwatch runs only across failed attempts and their delays: 200 ms after
        /// each of the first six failures, 500 ms after later ones. On success it sets IsConnection
        /// and ConnectStatus = 1. On timeout it sets _isExit, which ends the outer loop.
        /// </summary>
        private async Task ConnectToACS()
        {
            int port = 13031;
            IPAddress ip = IPAddress.Parse("127.0.0.1");
            IPEndPoint ipe = new IPEndPoint(ip, port);
            int retryCount = 1;
            var stopWatch = new Stopwatch();
            while (!IsConnection && stopWatch.ElapsedMilliseconds < 10000)
            {
                if (retryCount > 1)
                {
                    SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "AC Connect Fail, Retry: {0}", retryCount);
                }
                stopWatch.Start();
                int result = 0;
                try
                {
                    clientSocket.Connect(ipe);
                }
                catch (Exception)
                {
                    result = 1;
                }
                if (result == 1)
                {
                    if (retryCount <= 6) //0.2s * 6 = 1.2s
                    {
                        await Task.Delay(200);
                    }
                    else
                    {
                        await Task.Delay(500);
                    }
                    stopWatch.Stop();
                    retryCount++;
                    continue;
                }
                else
                {
                    IsConnection = true;
                    SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.INFO, "AC Connect Success");
                    ConnectStatus = 1;
                    return;
                }
            }
            SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "AC Connect Fail, Abort");
            _isExit = true;
        }
        #endregion

        /// <summary>
        /// Sends a frame with an empty body, so the header's ContentSize is 0.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type)
        {
            byte[] bytesEmpty = new byte[] { };
            SendBodyToServer(type, bytesEmpty);
        }

        /// <summary>
        /// The int is sent as 4 bytes in BitConverter's machine byte order.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type, int val)
        {
            byte[] bytesVal = BitConverter.GetBytes(val);
            SendBodyToServer(type, bytesVal);
        }

        /// <summary>
        /// Encodes as UTF-16 little-endian (Encoding.Unicode), two bytes per character for this
        /// text: "1.0.4" becomes a 10-byte body.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type, string request)
        {
            byte[] bytesRequest = Encoding.Unicode.GetBytes(request);
            SendBodyToServer(type, bytesRequest);
        }

        /// <summary>
        /// The body is the 4-byte int followed by the UTF-16 string, so for such text its length is
        /// 4 + 2 × characters.
        /// </summary>
        public void SendToServer(ACMSG_TYPE type, int val, string request)
        {
            byte[] bytesVal = BitConverter.GetBytes(val);
            byte[] bytesRequest = Encoding.Unicode.GetBytes(request);
            byte[] body = bytesVal.Concat(bytesRequest).ToArray();
            SendBodyToServer(type, body);
        }

        //Send a message to A-C-S
        private void SendBodyToServer(ACMSG_TYPE type, byte[] body)
        {
            // Sending before connect, or after a lost connection, is logged and dropped rather
            // than thrown.
            if (!IsConnection)
            {
                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "AC Not Connected");
                return;
            }
            // Example: MATRIX_FW_STATUS with an empty body yields 8 header bytes with content type
            // 0xA1 and length 0, and nothing follows them.
            Header header = new Header(type, body.Length);
            byte[] sendBuffer = ConvertStructToBuffer(ref header).Concat(body).ToArray();
            SendMsgToServer(sendBuffer);
        }

        private void SendMsgToServer(byte[] buffer)
        {
            // Writes the whole frame with one blocking Send on the caller's thread; failures
            // surface as exceptions to that caller.
            clientSocket.Send(buffer);
        }

        /// <summary>
        /// Copies an object with fixed layout into a byte array through unmanaged memory. With T =
        /// Header it returns 8 bytes that match the offsets used for parsing.
        /// </summary>
        private static byte[] ConvertStructToBuffer<T>(ref T obj)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            IntPtr structPtr = Marshal.AllocHGlobal(size);//out new buf
            Marshal.StructureToPtr(obj, structPtr, true);//out buf
            Marshal.Copy(structPtr, bytes, 0, size);//out byte
            Marshal.FreeHGlobal(structPtr);//release buf
            return bytes;
        }

        /// <summary>
        /// Reads exactly one header, then exactly ContentSize body bytes. A body is read only when
        /// ContentSize is positive; otherwise Message gets an empty array.
        /// </summary>
        private Message ReadMessageFromACS()
        {
            byte[] bufHeader = new byte[HeaderSize];
            ReceiveAll(bufHeader);
            var recvHeader = new Header(bufHeader);
            // On a wrong signature, null is returned without reading any body bytes.
            if (recvHeader.Signature!= SIGNATURE)
            {
                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "AC Signature Invalid: {0}", recvHeader.Signature);
                return null;
            }
            byte[] body = null;
            if (recvHeader.ContentSize > 0)
            {
                body = new byte[recvHeader.ContentSize];
                ReceiveAll(body);
            }
            // The content type byte is cast without checking that it is a declared member; an
            // undeclared value simply finds no handler.
            return new Message((ACMSG_TYPE)recvHeader.ContentType, body);
        }

        /// <summary>
        /// Receives until the buffer is full, since TCP may deliver a frame in several pieces. A
        /// Receive of 0 bytes means the peer has closed and throws a SocketException.
        /// </summary>
        private void ReceiveAll(byte[] buffer)
        {
            // count holds the bytes returned by the last Receive. For example, an 8-byte header
            // arriving as 3 then 5 bytes takes two passes, and the second reads into offset 3.
            for (int received = 0, count; received < buffer.Length; received += count)
            {
                if ((count = clientSocket.Receive(buffer, received, buffer.Length - received, SocketFlags.None)) == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
            }
        }

        #region MessageProcess
        /// <summary>
        /// The version and matrix status handlers do nothing beyond the receive log written before
        /// dispatch.
        /// </summary>
        private void Process_Version(Message msg)
        {
            //IGNORE
        }

        private void Matrix_FWSupport(Message msg)
        {
            //IGNORE
        }

        private void Matrix_FWStatus(Message msg)
        {
            //IGNORE
        }

        /// <summary>
        /// Compares the ASCII text of the reply exactly, so any other wording, case or trailing
        /// bytes leave both flags unchanged.
        /// </summary>
        private void Matrix_Apply(Message msg)
        {
            string response = Encoding.ASCII.GetString(msg.Body);
            if (response.Equals("Request token success"))
            {
                RequestToken = true;
            }
            if (response.Equals("Release token success"))
            {
                ReleaseToken = true;
            }
        }

        private void Matrix_Enable_Switch(Message msg)
        {
            //IGNORE
        }
        #endregion
    }

}
