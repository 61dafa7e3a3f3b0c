/*
 * Drives a 68 by 28 grayscale LED matrix from bitmaps and tracks which application owns the
 * matrix. ShowMatrix fits a bitmap into the panel, turns it into gray levels and hands the array
 * to a shared service mediator on a background task. It keeps a clone so that a later null call
 * can replay that frame for about ten seconds. A registry monitor on the matrix config key reports
 * owner changes to OnRegChanged, which requests, releases or re-establishes control through
 * Acquire_ledmatrixControl and a socket message. SettingApplyEffect does the same on demand and
 * confirms the result with CheckRegistry. The mediator, the monitor, the owner string and the
 * buffered bitmap are static, so every instance shares them.
 */
using AsRogAuraServiceLib;
using Microsoft.Win32;
using RegistryUtils;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;

namespace RenviLix
{
    /// <summary>
    /// Inherits Form so that InvokeRequired and BeginInvoke can move registry callbacks onto the
    /// thread that owns its handle.
    /// </summary>
    public class MatrixHelper : Form
    {
        /// <summary>
        /// Set by SettingApplyEffect. Until then OnRegChanged only records and logs the owner, and
        /// StopControlMatrix treats wasApplyEffect as false.
        /// </summary>
        public static MainWindowViewModel m_mainWindowViewModel;
        private bool _isLedSwitch = true;
        /// <summary>
        /// Shared mediator. The first constructor creates it on a background task, and it is
        /// rebuilt after failed control calls and when the owner becomes "LS".
        /// </summary>
        static IServiceMediator m_serviceMediator;

        /// <summary>
        /// Clone of the last bitmap that ShowMatrix accepted; a null call replays it.
        /// </summary>
        static Bitmap bufferBitmap;
        /// <summary>
        /// Gate read by ShowMatrix and StopControlMatrix. OnRegChanged changes the view model's own
        /// isApplyEffect, not this field.
        /// </summary>
        public static bool isApplyEffect = true;
        /// <summary>
        /// Cached owner name. While it is empty, CheckRegistry reads it from the registry first.
        /// </summary>
        static string m_matrixOwner = string.Empty;
        /// <summary>
        /// True while a replay task runs. A task claims it under isOutputBufferLock.
        /// </summary>
        static bool isOutputBuffer = false;
        static readonly object isOutputBufferLock = new object();
        private bool _isLedMatrix;
        private bool _isLSVersion;
        private bool _disposed;
        /// <summary>
        /// Scratch buffer of 28 rows by 68 columns (1904 values) in row-major order, indexed y * 68
        /// + x. Both output methods overwrite every entry before they send a copy.
        /// </summary>
        uint[] GrayColorArray = new uint[28 * 68];

        public MatrixHelper()
        {
            // Only an instance that finds no mediator starts creating one. The task is not
            // awaited, so SetLedMatrix may still see null for a moment and skip the frame.
            if (m_serviceMediator == null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        m_serviceMediator = new ServiceMediatorClass();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Establish ServiceMediator Fail : {0}", ex.ToString());
                    }
                });
            }
        }
        /// <summary>
        /// This setter and the two below assign only when the value differs and have no side
        /// effects, so they behave as plain fields.
        /// </summary>
        public bool isLedSwitch
        {
            set
            {
                if (_isLedSwitch != value)
                {
                    _isLedSwitch = value;
                }
            }
            get
            {
                return _isLedSwitch;
            }
        }
        public bool isLedMatrix
        {
            set
            {
                if (_isLedMatrix != value)
                {
                    _isLedMatrix = value;
                }
            }
            get
            {
                return _isLedMatrix;
            }
        }
        public bool isLSVersion
        {
            set
            {
                if (_isLSVersion != value)
                {
                    _isLSVersion = value;
                }
            }
            get
            {
                return _isLSVersion;
            }
        }
        /// <summary>
        /// Letterboxes the bitmap into a transparent 68 by 28 canvas, converts each pixel to a gray
        /// level and sends a copy of the buffer. The side with the larger ratio is pinned. For a
        /// 680 by 140 source, callWidth 10 beats callHeight 5, so the width is 68 and the height is
        /// 68 * 140 * 2 / (680 * 3) = 9, drawn at x 0, y 14 - 4 = 10. Errors are logged, not
        /// thrown.
        /// </summary>
        private void OutputBitmapToMatrix(Bitmap bitmap)
        {
            try
            {
                int matrixOLEDWidth = 68;
                int matrixOLEDHeight = 28;
                // 計算出寬高要跳point的數量
                double callWidth = (double)bitmap.Width / matrixOLEDWidth;
                double callHeight = (double)bitmap.Height / matrixOLEDHeight;
                // When the ratios are equal, neither side is pinned. A 136 by 56 source gets width
                // 28 * 136 * 3 / 112 = 102 and height 68 * 56 * 2 / 408 = 18, so it is drawn from
                // x -17 and clipped on both sides.
                int retainWidth = callWidth > callHeight ? matrixOLEDWidth : (matrixOLEDHeight * bitmap.Width * 3 / (bitmap.Height * 2));
                int retainHeight = callHeight > callWidth ? matrixOLEDHeight : (matrixOLEDWidth * bitmap.Height * 2 / (bitmap.Width * 3));
                using Bitmap retainBitmap = new Bitmap(matrixOLEDWidth, matrixOLEDHeight);
                using (Graphics graph = Graphics.FromImage(retainBitmap))
                {
                    // Clearing to transparent black gives the uncovered margins a gray level of 0.
                    graph.Clear(Color.FromArgb(0, 0, 0, 0));
                    graph.DrawImage(bitmap, ((matrixOLEDWidth / 2) - (retainWidth / 2)), ((matrixOLEDHeight / 2) - (retainHeight / 2)), retainWidth, retainHeight);
                }

                for (int x = 0; x < matrixOLEDWidth; x++)
                {
                    for (int y = 0; y < matrixOLEDHeight; y++)
                    {
                        Color pixel = retainBitmap.GetPixel(x, y);
                        // Weighted sum 0.3 R + 0.59 G + 0.11 B, truncated to an integer. Pure
                        // black gives 0 and pure red gives 76.
                        GrayColorArray[y * matrixOLEDWidth + x] = (uint)(pixel.R * 0.3f + pixel.G * 0.59f + pixel.B * 0.11f);
                    }
                }
                // ToArray copies the buffer, so the background send keeps its own snapshot while
                // the next frame rewrites GrayColorArray.
                SetLedMatrix(GrayColorArray.ToArray(), "Omni");
            }
            catch (Exception e)
            {
                Logger.log_error("OutputBitmapToMatrix: " + e.Message, 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Fits the bitmap into a 74 by 36 canvas with its plain aspect ratio, shears it through
        /// ConvertMatrixToSlash and reads the 68 by 28 window at offset 10, 18. A 148 by 36 source
        /// pins the width to 74 and gets height 74 * 36 / 148 = 18, drawn at y 18 - 9 = 9.
        /// </summary>
        private void OutputBitmapToMatrixSlash(Bitmap bitmap)
        {
            try
            {
                int matrixOLEDWidth = 74;
                int matrixOLEDHeight = 36;
                // 計算出寬高要跳point的數量
                double callWidth = (double)bitmap.Width / matrixOLEDWidth;
                double callHeight = (double)bitmap.Height / matrixOLEDHeight;
                int retainWidth = callWidth > callHeight ? matrixOLEDWidth : (matrixOLEDHeight * bitmap.Width / bitmap.Height);
                int retainHeight = callHeight > callWidth ? matrixOLEDHeight : (matrixOLEDWidth * bitmap.Height / bitmap.Width);
                using Bitmap retainBitmap = new Bitmap(matrixOLEDWidth, matrixOLEDHeight);
                using (Graphics graph = Graphics.FromImage(retainBitmap))
                {
                    graph.Clear(Color.FromArgb(0, 0, 0, 0));
                    graph.DrawImage(bitmap, ((matrixOLEDWidth / 2) - (retainWidth / 2)), ((matrixOLEDHeight / 2) - (retainHeight / 2)), retainWidth, retainHeight);
                }

                using Bitmap changeBitmap = ConvertMatrixToSlash(retainBitmap);

                for (int x = 0; x < 68; x++)
                {
                    for (int y = 0; y < 28; y++)
                    {
                        // The offsets equal marginLeft and marginTop in ConvertMatrixToSlash.
                        // Panel pixel (0, 0) therefore reads sheared column 10, row 18, which maps
                        // back to canvas pixel (0, 33).
                        Color pixel = changeBitmap.GetPixel(x + 10, y + 18);
                        GrayColorArray[y * 68 + x] = (uint)(pixel.R * 0.3f + pixel.G * 0.59f + pixel.B * 0.11f);
                    }
                }
                SetLedMatrix(GrayColorArray.ToArray(), "Omni");
            }
            catch (Exception e)
            {
                Logger.log_error("OutputBitmapToMatrix: " + e.Message, 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Builds a 136 by 56 bitmap in which each pixel samples the source along a diagonal. Every
        /// two output columns step one source column right and one source row up: on row 18,
        /// columns 10, 11 and 12 read source (0, 33), (1, 33) and (1, 32). Pixels whose source
        /// falls outside the origin stay transparent. The caller disposes the result.
        /// </summary>
        private Bitmap ConvertMatrixToSlash(Bitmap originBitmap)
        {
            int changeBitmapWidth = 68 * 2;
            int changeBitmapHeigth = 28 * 2;
            // Matches the 36-row canvas that OutputBitmapToMatrixSlash passes in. With the + 3
            // term it places output row 18 at source row 33.
            int originBitmapHeight = 36;

            int marginLeft = 10;
            int marginTop = 18;
            Bitmap changeBitmap = new Bitmap(changeBitmapWidth, changeBitmapHeigth);
            for (int i = 0; i < changeBitmapWidth; i++)
            {
                for (int j = 0; j < changeBitmapHeigth; j++)
                {
                    int sourceX = j - marginTop + (i - marginLeft + 1) / 2;
                    int sourceY = j - marginTop + 3 - (i - marginLeft) / 2 + (originBitmapHeight - 6);
                    if (sourceX >= 0 && sourceX < originBitmap.Width
                        && sourceY >= 0 && sourceY < originBitmap.Height)
                    {
                        changeBitmap.SetPixel(i, j, originBitmap.GetPixel(sourceX, sourceY));
                    }
                }
            }
            return changeBitmap;
        }

        /// <summary>
        /// Shows a frame or replays the buffered one. A null bitmap starts a background replay. A
        /// non-null bitmap is drawn only when the static gate and the LED switch are on and the
        /// last RecentMatrixDisplay entry equals matrixDisplayOrder, and it is buffered whenever
        /// that entry matches.
        /// </summary>
        public void ShowMatrix(Bitmap bitmap, string matrixDisplayOrder = "OMNI")
        {
            try
            {
                if (bitmap == null && bufferBitmap == null)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "No buffer bitmap");
                }
                else if (bitmap == null)
                {
                    Task.Run(() =>
                    {
                        // The static flag lets only one replay loop run at a time. Later null
                        // calls return while one is active. The lock makes the check and the set
                        // one step.
                        lock (isOutputBufferLock)
                        {
                            if (isOutputBuffer)
                            {
                                Logger.WriteLog(LogType.DEBUG_LOG, "Already output bufferBitmap");
                                return;
                            }
                            isOutputBuffer = true;
                        }
                        try
                        {
                            // Each pass waits a second and then resends bufferBitmap, until the
                            // stopwatch passes 10000 ms or bufferBitmap becomes a different
                            // object. tempBitmap pins the bitmap seen on the first pass. A change
                            // seen before any send logs Ignore and sends nothing; a change seen
                            // later logs Break.
                            bool isOutputed = false;
                            Bitmap tempBitmap = null;
                            Stopwatch stopwatch = new Stopwatch();
                            Logger.WriteLog(LogType.DEBUG_LOG, "Try output bufferBitmap");
                            while (stopwatch.ElapsedMilliseconds < 10000)
                            {
                                // The stopwatch runs from before each one-second wait until after
                                // the send, so each pass adds a little over a second and the loop
                                // makes about ten passes.
                                stopwatch.Start();
                                if (tempBitmap == null)
                                {
                                    tempBitmap = bufferBitmap;
                                }
                                Task.Delay(1000).Wait();
                                if (tempBitmap != null && !tempBitmap.Equals(bufferBitmap))
                                {
                                    stopwatch.Stop();
                                    if (isOutputed)
                                    {
                                        Logger.WriteLog(LogType.DEBUG_LOG, "Break output bufferBitmap");
                                        break;
                                    }
                                    else
                                    {
                                        Logger.WriteLog(LogType.INFO_LOG, "Ignore output bufferBitmap");
                                        break;
                                    }
                                }
                                else
                                {
                                    if (isOutputed == false)
                                    {
                                        Logger.WriteLog(LogType.INFO_LOG, "Start output bufferBitmap");
                                    }
                                    isOutputed = true;
                                    OutputBitmapToMatrix(bufferBitmap);
                                    stopwatch.Stop();
                                }
                            }
                            if (isOutputed)
                            {
                                Logger.WriteLog(LogType.INFO_LOG, string.Format("Stop output bufferBitmap, Elapsed: {0}", stopwatch.ElapsedMilliseconds));
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.WriteLog(LogType.ERROR_LOG, "Try output bufferBitmap fail, Reason:\n{0}", e.ToString());
                        }
                        // Cleared after the catch, so the next null call can start a new replay
                        // whether this one finished or failed.
                        isOutputBuffer = false;
                    });
                }
                else if (isApplyEffect && isLedSwitch && MainWindowViewModel.MainWindowViewModelHelper.RecentMatrixDisplay.Last() == matrixDisplayOrder)
                {
                    OutputBitmapToMatrix(bitmap);
                    // Clone keeps an independent copy of the caller's bitmap. Replacing the
                    // reference also ends any running replay, which compares against the bitmap it
                    // started with.
                    bufferBitmap = (Bitmap)bitmap.Clone();
                }
                else if (MainWindowViewModel.MainWindowViewModelHelper.RecentMatrixDisplay.Last() == matrixDisplayOrder)
                {
                    // With the gate or the LED switch off, the frame is only kept so that a later
                    // null call can show it.
                    bufferBitmap = (Bitmap)bitmap.Clone();
                }
            }
            catch (Exception e)
            {
                Logger.log_error("ShowMatrix: " + e.Message, 0, MethodBase.GetCurrentMethod());
                Logger.log_error("ShowMatrix: isApplyEffect: " + isApplyEffect.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Key whose changes are watched and whose AP value CheckRegistry reads as the current
        /// owner.
        /// </summary>
        const string MatrixTrackingSubKey = @"SOFTWARE\WOW6432Node\BRIVERIA\LedMatrixConfig\";
        /// <summary>
        /// Static, so one monitor serves all instances. Its handlers stay bound to the instance
        /// that started it.
        /// </summary>
        static RegistryMonitor registryMonitor;

        public void StartTrackingMatrixChange()
        {
            try
            {
                // A second call from any instance only logs.
                if (registryMonitor == null)
                {
                    registryMonitor = new RegistryMonitor(string.Format(@"HKEY_LOCAL_MACHINE\{0}", MatrixTrackingSubKey));
                    registryMonitor.RegChanged += new EventHandler(OnRegChanged);
                    registryMonitor.Error += new ErrorEventHandler(OnError);
                    registryMonitor.Start();
                    Logger.WriteLog(LogType.INFO_LOG, "Start Tracking Matrix Changed Success");
                }
                else
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Already Tracking Matrix Changed");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Start Tracking Matrix Changed Fail, Reason:\n{0}", e.ToString());
            }
        }
        private void StopRegistryMonitor()
        {
            try
            {
                if (registryMonitor != null)
                {
                    registryMonitor.Stop();
                    // Removing a newly built delegate works because removal matches on target and
                    // method, which equal those added.
                    registryMonitor.RegChanged -= new EventHandler(OnRegChanged);
                    registryMonitor.Error -= new ErrorEventHandler(OnError);
                    registryMonitor.Dispose();
                    registryMonitor = null;
                }
                if (RegistryHelper.isDebugMode)
                {
                    Logger.log_trace("StopRegistryMonitor: ", MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception e)
            {
                Logger.log_error("StopRegistryMonitor: " + e.Message, 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Runs on the monitor's thread, so it first re-posts itself to the form's thread and
        /// returns. The value is cast to StringEventArgs and stripped to letters, digits,
        /// whitespace and hyphens before the switch compares it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void OnRegChanged(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    this.BeginInvoke(new EventHandler(OnRegChanged), new object[] { sender, e });
                    return;
                }
                m_matrixOwner = new string(((RegistryMonitor.StringEventArgs)e).value.ToString().Where(c => Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c) || (c == '-')).ToArray());
                Logger.WriteLog(LogType.INFO_LOG, "Matrix owner change to {0}, SettingApplyEffect: {1}, IsApplyEffect: {2}", m_matrixOwner, m_mainWindowViewModel != null, m_mainWindowViewModel != null ? m_mainWindowViewModel.isApplyEffect : false);
                // Without a view model the owner is recorded and logged, but control is left
                // unchanged.
                if (m_mainWindowViewModel == null)
                {
                    return;
                }
                switch (m_matrixOwner)
                {
                    // Control is requested and the view model's flag set only when it was off, so
                    // repeated events don't resend.
                    case "Omni":
                        if (m_mainWindowViewModel.isApplyEffect == false)
                        {
                            Acquire_ledmatrixControl(1, "Omni");
                            SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_RGB_MATRIX_DEVICE, "Omni,Request");
                            m_mainWindowViewModel.isApplyEffect = true;
                            Logger.log_trace("Set isApplyEffect to true", MethodBase.GetCurrentMethod());
                        }
                        break;
                    // The mediator is rebuilt, and control is requested again if the effect is on.
                    // A throw from the constructor or the socket send counts as a failed attempt
                    // and waits a second. On success the buffered frame is replayed through
                    // ShowMatrix(null), whatever the flag.
                    case "LS":
                        bool isReset = false;
                        Stopwatch sw = new Stopwatch();
                        // sw runs through the attempts and the one-second waits between them, so
                        // the 5000 ms budget bounds the whole wait on this thread.
                        while (isReset == false && sw.ElapsedMilliseconds < 5000)
                        {
                            sw.Start();
                            try
                            {
                                m_serviceMediator = new ServiceMediatorClass();
                                if (m_mainWindowViewModel.isApplyEffect)
                                {
                                    Acquire_ledmatrixControl(1, "Omni");
                                    SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_RGB_MATRIX_DEVICE, "Omni,Request");
                                    Logger.log_trace("Set isApplyEffect to true", MethodBase.GetCurrentMethod());
                                }
                                isReset = true;
                            }
                            catch
                            {
                                Task.Delay(1000).Wait();
                            }
                        }
                        if (isReset)
                        {
                            ShowMatrix(null);
                        }
                        else
                        {
                            Logger.log_error("Reset Matrix Fail", 0, MethodBase.GetCurrentMethod());
                        }
                        break;
                    // Any other owner releases control and clears the view model's flag, but only
                    // if it was set.
                    default:
                        if (m_mainWindowViewModel.isApplyEffect)
                        {
                            Acquire_ledmatrixControl(0, "Omni");
                            SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_RGB_MATRIX_DEVICE, "Omni,Release");
                            m_mainWindowViewModel.isApplyEffect = false;
                            Logger.log_trace("Set isApplyEffect to false", MethodBase.GetCurrentMethod());
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("OnRegChanged: " + ex.Message, 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Monitor errors tear the monitor down on the form's thread. Nothing here restarts it, so
        /// tracking resumes only on a later StartTrackingMatrixChange.
        /// </summary>
        private void OnError(object sender, ErrorEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new ErrorEventHandler(OnError), new object[] { sender, e });
                    return;
                }
                StopRegistryMonitor();
            }
            catch (Exception ex)
            {
                Logger.log_error("OnError: " + ex.Message, 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// On exit, releases control only for the LS version and only if the effect is on now or
        /// the view model records that it was; otherwise it only logs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void StopControlMatrix()
        {
            try
            {
                if (isApplyEffect || (m_mainWindowViewModel?.wasApplyEffect ?? false))
                {
                    if (isLSVersion)
                    {
                        Acquire_ledmatrixControl(0, "Omni");
                        SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_RGB_MATRIX_DEVICE, "Omni,Release");
                    }
                }
                Logger.log_trace("Exit Omni: StopControlMatrix ", MethodBase.GetCurrentMethod());
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.Message, 0, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Stores the view model for OnRegChanged, then makes up to two attempts. Each attempt
        /// sends the request or release message, calls Acquire_ledmatrixControl (1 requests, 0
        /// releases), waits 300 ms and asks CheckRegistry whether the owner matches. On success
        /// with isApply the buffered frame is replayed. Returns false after two mismatches or any
        /// exception.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool SettingApplyEffect(bool isApply, MainWindowViewModel mainWindowViewModel)
        {
            try
            {
                m_mainWindowViewModel = mainWindowViewModel;
                for (int trycnt = 0; trycnt < 2; trycnt++)
                {
                    if (isApply)
                    {
                        SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_RGB_MATRIX_DEVICE, "Omni,Request");
                        Acquire_ledmatrixControl(1, "Omni");
                    }
                    else
                    {
                        SocketClient.GetInstance().SendToServer(SocketClient.ACMSG_TYPE.ACMSG_RGB_MATRIX_DEVICE, "Omni,Release");
                        Acquire_ledmatrixControl(0, "Omni");
                    }
                    Logger.log_trace("SettingApplyEffect Sleep Start: ", MethodBase.GetCurrentMethod());
                    Task.Delay(300).Wait();
                    Logger.log_trace("SettingApplyEffect Sleep End: ", MethodBase.GetCurrentMethod());

                    // CheckRegistry uses the cached owner once it is set, so the second attempt
                    // sees a new owner only if OnRegChanged has updated it in between.
                    if (CheckRegistry(isApply))
                    {
                        Logger.log_trace("SettingApplyEffect Success: isApply: " + isApply.ToString(), MethodBase.GetCurrentMethod());
                        if (isApply)
                        {
                            ShowMatrix(null);
                        }
                        return true;
                    }
                    else
                    {
                        Logger.log_error("SettingApplyEffect Failed: isApply: " + isApply.ToString(), 0, MethodBase.GetCurrentMethod());
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.Message, 0, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Returns true when the owner agrees with the wanted state: owner "Omni" with
        /// _isApplyEffect true, or any other owner with false. For example, owner "LS" with false
        /// returns true, while "Omni" with false logs and returns false.
        /// </summary>
        public bool CheckRegistry(bool _isApplyEffect)
        {
            try
            {
                if (m_matrixOwner.Equals(string.Empty))
                {
                    // A missing AP value leaves the owner null; the comparison below then throws
                    // and the catch returns false.
                    m_matrixOwner = (string)RegistryHelper.Get(MatrixTrackingSubKey, RegistryHive.LocalMachine, "AP");
                }

                if (m_matrixOwner.Equals("Omni"))
                {
                    if (_isApplyEffect)
                    {
                        return true;
                    }
                }
                else
                {
                    if (_isApplyEffect == false)
                    {
                        return true;
                    }
                }
                Logger.log_error("CheckRegistry Failed : isApplyEffect: " + _isApplyEffect.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.Message, 0, MethodBase.GetCurrentMethod());
            }
            return false;
        }
        /// <summary>
        /// Makes up to retry attempts and swallows every failure, so callers get no result. With
        /// the default 3, attempts run with retry at 2, 1 and 0 after the decrement. A new mediator
        /// is built after each of the first two failures, and none after the third. A null mediator
        /// fails like any other call and is rebuilt.
        /// </summary>
        private void Acquire_ledmatrixControl(int control, string APname, int retry = 3)
        {
            while (retry-- > 0)
            {
                try
                {
                    m_serviceMediator.Acquire_ledmatrixControl(control, APname);
                    break;
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Acquire Matrix Fail : {0}, Control : {1}, Retry : {2}", e.ToString(), control, retry);
                }
                if (retry > 0)
                {
                    try
                    {
                        m_serviceMediator = new ServiceMediatorClass();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Establish ServiceMediator Fail : {0}", ex.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// HResult of the last logged failure, reset to 0 after a success. Identical repeated
        /// failures are logged once, and logging resumes after a success or a different HResult.
        /// </summary>
        static int lastLedMatrixFailHResult = 0;
        /// <summary>
        /// Returns without sending while no mediator exists. Each send runs on its own thread pool
        /// task, so sends may overlap and finish in any order.
        /// </summary>
        private void SetLedMatrix(Array psaArray, string APname)
        {
            if (m_serviceMediator == null)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    var tmpArray = psaArray;
                    // The mediator takes the array by ref, so a local is passed rather than the
                    // captured parameter.
                    m_serviceMediator.SetLedMatrix(ref tmpArray, APname);
                    lastLedMatrixFailHResult = 0;
                }
                catch (Exception e)
                {
                    if(lastLedMatrixFailHResult != e.HResult)
                    {
                        lastLedMatrixFailHResult = e.HResult;
                        Logger.WriteLog(LogType.ERROR_LOG, "Set Matrix Fail : {0}", e.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// The finalizer passes false, which skips the registry teardown and only marks the object
        /// disposed before calling the base.
        /// </summary>
        ~MatrixHelper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Guarded by _disposed, so a second call does nothing. With disposing true it stops the
        /// static monitor, which ends tracking for every instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                StopRegistryMonitor();
                // These act only if StopRegistryMonitor failed before clearing the field, since it
                // catches its own errors.
                registryMonitor?.Dispose();
                registryMonitor = null;
            }
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
