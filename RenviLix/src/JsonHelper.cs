/*
 * Loads and saves the program's JSON-backed data. Animation frame lists come from a signed
 * resource dll, from a folder holding Config.json, or from a JSON config embedded in the executing
 * assembly. The app config moves between Config.json and the shared
 * MainWindowViewModel.MainWindowViewModelHelper. Dialog content and data collection configs may be
 * Base64 DES text or plain JSON, and usage and achievement records pass through
 * EncryptHelper.Protect and UnProtect. Nearly every method catches and logs its own exceptions and
 * then returns an empty object, null or nothing. LoadAppConfig installs the config instance that
 * SaveAppConfig later clones and writes back.
 */
using RenviLix.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RenviLix
{
    /// <summary>
    /// Every member is static; the only state held here is the cached dialog content path.
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// It's for animation.
        /// The good performance way.
        /// </summary>
        /// <param name="Base_path"></param>
        /// <param name="AnimationKey"></param>
        /// <param name="animationData"></param>
        /// <param name="Parameter"></param>
        public static void JsonToAnimationFrame(string Base_path, AnimationGroup AnimationKey, Animation_Data animationData, string Parameter = "")
        {
            // Any exception is logged and swallowed, so callers get no error signal. After a
            // failure, animationData.Frames holds whatever frames were added before it, possibly none.
            try
            {
                // Cleared first so a reload into the same Animation_Data replaces its frames
                // instead of appending. The "Time" branch depends on this, because
                // LoadTimeAnimation only adds frames.
                animationData.Frames.Clear();
                var Root_path = "";

                // Empty Parameter uses the default path. "Time" loads the embedded time animation.
                // Any other value is accepted only for actions listed in
                // AnimationHelper.ExceptionList_Animation; otherwise it is logged and Frames stays
                // empty.
                if(Parameter == "")
                    Root_path = AnimationGroup.GetAnimationPath(AnimationKey, ImageType.dll, Base_path);
                else
                {
                    if (Parameter == "Time")
                    {
                        LoadTimeAnimation(AnimationKey, animationData);
                        return;
                    }
                    else if(AnimationHelper.ExceptionList_Animation.Contains(AnimationKey.Character_Action))
                        Root_path = AnimationGroup.GetAnimationPath(AnimationKey, ImageType.dll, Base_path, Parameter);
                    else
                    {
                        Logger.log_error("Error : Unknown Parameter : " + Parameter, 0, System.Reflection.MethodBase.GetCurrentMethod());
                        return;
                    }
                }

                // A missing dll is not an error: control falls to the folder branch, which builds
                // its own path without Parameter.
                if (File.Exists(Root_path))//dll
                {
                    // A dll that fails the signature check is skipped without a log entry, leaving
                    // Frames empty.
                    if (!CertificatesHelper.IsSignLegal(Root_path, AppInfo.CN_BRIVERIA_List))
                    {
                        return;
                    }

                    ImageDllHelper _ImageDllHelper = new ImageDllHelper();
                    // The dictionary must hold "version", "config" and "bitmaps". A missing key
                    // throws, and the outer catch logs it.
                    Dictionary<string, dynamic> dic_resource = _ImageDllHelper.GetAnimation_Dll(Root_path);

                    if (!dic_resource.TryGetValue("version", out dynamic version))
                    {
                        throw new Exception("Unable to get version");
                    }

                    if (!dic_resource.TryGetValue("config", out dynamic config))
                    {
                        throw new Exception("Unable to get config");
                    }

                    if (!dic_resource.TryGetValue("bitmaps", out dynamic bitmaps))
                    {
                        throw new Exception("Unable to get bitmaps");
                    }

                    // Implicit conversion from dynamic. If the stored value is not this dictionary
                    // type, the runtime binder throws and the outer catch handles it.
                    Dictionary<string, Bitmap> bitmapSources = bitmaps;

                    // "config" must hold the JSON text itself, cast to string, not a path.
                    Animation_Data_Json _Animation_Data_Json = JsonConvert.DeserializeObject<Animation_Data_Json>((string)config);

                    animationData.Animation_Parameter.MaxSize_H = _Animation_Data_Json.MaxSize_H;
                    animationData.Animation_Parameter.MaxSize_W = _Animation_Data_Json.MaxSize_W;
                    animationData.Animation_Parameter.Repeat_Offset_X = _Animation_Data_Json.Repeat_Offset_X;
                    animationData.Animation_Parameter.Repeat_Offset_Y = _Animation_Data_Json.Repeat_Offset_Y;
                    animationData.Animation_Parameter.Layer = _Animation_Data_Json.Layer;
                    // Frames keep JSON order. A frame whose image key is absent from the dll is
                    // still added, with its position and delay but no image.
                    foreach (AnimationFrame_Json_New _AnimationFrame_Json in _Animation_Data_Json.Frames)
                    {
                        AnimationFrame _AnimationFrame = new AnimationFrame();
                        if (!string.IsNullOrWhiteSpace(_AnimationFrame_Json.Image))
                        {
                            if (bitmapSources.ContainsKey(_AnimationFrame_Json.Image))
                            {
                                // The substring test on the path picks the image form. "Action"
                                // gets a WPF ImageSource converted now, and "Matrix" gets the raw
                                // Bitmap. A path containing both counts as Action, and a path
                                // containing neither leaves the frame without an image.
                                if(Root_path.Contains("Action"))
                                    _AnimationFrame.ImageSource = ImageHelper.BitmapToImageSource(bitmapSources[_AnimationFrame_Json.Image]);
                                else if(Root_path.Contains("Matrix"))
                                    _AnimationFrame.BitmapImageSource = bitmapSources[_AnimationFrame_Json.Image];
                            }
                            else
                            {
                                // This message rebuilds the path without Parameter, so it can name
                                // a different file than Root_path when a Parameter was given.
                                Logger.log_error($"Error : The {AnimationGroup.GetAnimationPath(AnimationKey, ImageType.dll, Base_path)} did not exist the key : {_AnimationFrame_Json.Image}.", 0, System.Reflection.MethodBase.GetCurrentMethod());
                            }
                        }
                        else
                        {
                            // A blank image name still yields a frame, so its position and delay
                            // stay in the sequence.
                            _AnimationFrame.ImagePath = "";
                        }

                        // Position and delay are copied whatever happened to the image above.
                        _AnimationFrame.Window_X = _AnimationFrame_Json.X;
                        _AnimationFrame.Window_Y = _AnimationFrame_Json.Y;
                        _AnimationFrame.Delay = _AnimationFrame_Json.Delay;
                        animationData.Frames.Add(_AnimationFrame);
                    }
                }
                else //folder 
                {
                    // The folder path is built without Parameter. Action frames store only the path
                    // of each image (decoded on first use); Matrix frames also get the Bitmap, as in
                    // the dll branch.
                    string pngRoot = AnimationGroup.GetAnimationPath(AnimationKey, ImageType.image, Base_path);
                    // A missing Config.json makes ReadAllText throw, and the outer catch logs it
                    // with Frames still empty.
                    string jsonPath = Path.Combine(pngRoot, "Config.json");

                    Animation_Data_Json _Animation_Data_Json = JsonConvert.DeserializeObject<Animation_Data_Json>(File.ReadAllText(jsonPath));

                    animationData.Animation_Parameter.MaxSize_H = _Animation_Data_Json.MaxSize_H;
                    animationData.Animation_Parameter.MaxSize_W = _Animation_Data_Json.MaxSize_W;
                    animationData.Animation_Parameter.Repeat_Offset_X = _Animation_Data_Json.Repeat_Offset_X;
                    animationData.Animation_Parameter.Repeat_Offset_Y = _Animation_Data_Json.Repeat_Offset_Y;
                    animationData.Animation_Parameter.Layer = _Animation_Data_Json.Layer;
                    foreach (AnimationFrame_Json_New _AnimationFrame_Json in _Animation_Data_Json.Frames)
                    {
                        AnimationFrame _AnimationFrame = new AnimationFrame();
                        if (!string.IsNullOrWhiteSpace(_AnimationFrame_Json.Image))
                        {
                            // Image names in the config are relative to the folder that holds
                            // Config.json.
                            var image_path = Path.Combine(pngRoot, _AnimationFrame_Json.Image);

                            if (File.Exists(image_path))
                            {
                                _AnimationFrame.ImagePath = image_path;
                                // Every found image keeps its path. Action frames are decoded
                                // later from that path, while Matrix-only folders also get the
                                // Bitmap now, matching the dll branch's precedence.
                                if (!pngRoot.Contains("Action") && pngRoot.Contains("Matrix"))
                                    _AnimationFrame.BitmapImageSource = new Bitmap(image_path);
                            }
                            else
                                Logger.log_error("Image not exist : " + _AnimationFrame_Json.Image, 0, System.Reflection.MethodBase.GetCurrentMethod());
                        }
                        else
                        {
                            _AnimationFrame.ImagePath = "";
                        }

                        _AnimationFrame.Window_X = _AnimationFrame_Json.X;
                        _AnimationFrame.Window_Y = _AnimationFrame_Json.Y;
                        _AnimationFrame.Delay = _AnimationFrame_Json.Delay;
                        animationData.Frames.Add(_AnimationFrame);
                    }
                }
            }
            catch (Exception ex)
            {
                // Error code 0 is passed on every log_error call in this class; the full exception
                // text carries the detail.
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Save AppConfig to file.
        /// </summary>
        /// <param name="isCorrection"></param>
        public static void SaveAppConfig(bool isCorrection = false)
        {
            // The whole save, including the clone and the position correction, is guarded so any
            // failure leads to the fallback save in the catch below.
            try
            {
                // CreateDirectory leaves an existing directory as it is, so this returns normally
                // on every save.
                if (!File.Exists(AppInfo.ConfigDir))
                {
                    Directory.CreateDirectory(AppInfo.ConfigDir);
                }

                Logger.WriteLog(LogType.INFO_LOG, "ConfigDir : {0}", AppInfo.ConfigDir);

                // The correction below is applied to a clone, so the live appConfig keeps its
                // uncorrected position. That live copy is what the fallback save writes.
                AppConfig appConfig = MainWindowViewModel.MainWindowViewModelHelper.appConfig.Clone();
                System.Windows.Size originalSize = MainWindowViewModel.MainWindowViewModelHelper.originalSize;

                // Example: Windows_Width 400, originalSize.Width 600, appScale 0.4 gives 600 × 0.4
                // = 240, so windowLeft grows by (400 − 240) / 2 = 80.
                if (isCorrection && !originalSize.IsEmpty)
                {
                    //When the scale is too small, the last point would be wrong.
                    //So we need to set the x y coordinates as the center point.
                    appConfig.windowLeft += (MainWindowViewModel.MainWindowViewModelHelper.Windows_Width - originalSize.Width * appConfig.appScale) / 2;

                    // In simple mode the top offset is halved like the left one. Otherwise the
                    // whole height difference is added: Windows_Height 400 with 500 × 0.4 = 200
                    // adds 200.
                    if (SupportedModeHelper.isSupport_SimpleMode)
                    {
                        appConfig.windowTop += (MainWindowViewModel.MainWindowViewModelHelper.Windows_Height - originalSize.Height * appConfig.appScale) / 2;
                    }
                    else
                    {
                        appConfig.windowTop += MainWindowViewModel.MainWindowViewModelHelper.Windows_Height - originalSize.Height * appConfig.appScale;
                    }
                }

                // Reached only if the clone and correction succeeded; a throw from the write also
                // goes to the fallback.
                _SaveAppConfig(appConfig);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());

                //If original appConfig is no problem, use it.
                try
                {
                    // Fallback saves the live, uncorrected config. Its own try keeps a second
                    // failure from escaping SaveAppConfig.
                    _SaveAppConfig(MainWindowViewModel.MainWindowViewModelHelper.appConfig);
                }
                catch (Exception ex_SaveAppConfig)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex_SaveAppConfig.ToString());
                }
            }

            try
            {
                // Runs after either save path, including when both failed; a failure here is only
                // logged.
                FilePathHelper.GrandAccess(Path.Combine(AppInfo.ConfigDir, "Config.json"));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Replaces Config.json with indented JSON. Newtonsoft turns a null object into the text
        /// "null", so the null test after serializing still catches it. IO exceptions are not
        /// caught here and reach SaveAppConfig.
        /// </summary>
        private static void _SaveAppConfig(AppConfig appConfig)
        {
            string jsonString = JsonConvert.SerializeObject(appConfig, Formatting.Indented);
            if (string.IsNullOrWhiteSpace(jsonString) || appConfig == null)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : appConfig is null or SerializeObject IsNullOrWhiteSpace : {0}", jsonString);
                return;
            }
            File.WriteAllText(Path.Combine(AppInfo.ConfigDir, "Config.json"), jsonString);
        }

        /// <summary>
        /// Get AppConfig from file.
        /// </summary>
        public static void LoadAppConfig(DpiScale dpiScale)
        {
            // Three outcomes. A missing file gives defaults. A file that deserializes to null,
            // such as an empty file or the literal null, is logged, deleted and replaced by
            // defaults. Otherwise the file is applied. Malformed JSON throws into the outer catch,
            // so no defaults are applied and the file is kept.
            try
            {
                MainWindowViewModel mainWindowViewModel = MainWindowViewModel.MainWindowViewModelHelper;

                Logger.WriteLog(LogType.INFO_LOG, "ConfigDir : {0}", AppInfo.ConfigDir);
                string configFilePath = Path.Combine(AppInfo.ConfigDir, "Config.json");
                bool isNeedToCreateNewConfig = false;

                if (File.Exists(configFilePath))
                {
                    AppConfig appConfig = JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(configFilePath));

                    if (appConfig == null)
                    {
                        isNeedToCreateNewConfig = true;

                        // The nested try lets a failure while logging the bad content still reach
                        // the delete below.
                        try
                        {
                            Logger.WriteLog(LogType.ERROR_LOG, "Read the config file error. Path : {0}", configFilePath);
                            Logger.WriteLog(LogType.ERROR_LOG, "The config content : {0}", File.ReadAllText(configFilePath));
                        }
                        catch (Exception ex)
                        {
                            Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
                        }

                        Logger.WriteLog(LogType.ERROR_LOG, "Delete the config file.");
                        File.Delete(configFilePath);
                    }
                    else
                    {
                        // From here the view model owns the loaded instance. appConfig_Local is
                        // that same object, so the scale fix and the timestamp below change the
                        // config that SaveAppConfig will later clone.
                        MainWindowViewModel.MainWindowViewModelHelper.appConfig = appConfig;

                        AppConfig appConfig_Local = MainWindowViewModel.MainWindowViewModelHelper.appConfig;

                        // Written as a negation so that NaN also fails and falls back to 0.4.
                        // Accepted range is greater than 0 up to 1.5, the scale slider's maximum.
                        if (!(appConfig_Local.appScale > 0 && appConfig_Local.appScale <= 1.5))
                        {
                            appConfig_Local.appScale = AppInfo.DefaultScale;
                        }

                        // Scale and Scale_Slide get the same value so the slider starts at the
                        // applied scale.
                        mainWindowViewModel.Scale = appConfig_Local.appScale;
                        mainWindowViewModel.Scale_Slide = appConfig_Local.appScale;
                        mainWindowViewModel.isTopmost = appConfig_Local.isTopMost;
                        mainWindowViewModel.isApplyEffect = appConfig_Local.applyEffect;
                        mainWindowViewModel.isSupportMatrix = appConfig_Local.supportMatrix;
                        mainWindowViewModel.IntroWindow = appConfig_Local.introWindow;
                        mainWindowViewModel.isMute = appConfig_Local.isMute;
                        mainWindowViewModel.isSimpleMode = appConfig_Local.isSimpleMode;
                        mainWindowViewModel.isWalkAround = appConfig_Local.isWalkAroundMode;
                        mainWindowViewModel.isShowSystemStatus = appConfig_Local.isShowSystemInfoWindow;
                        mainWindowViewModel.isFirstOpenShootingPlane = appConfig_Local.isFirstOpenShootingPlane;
                        mainWindowViewModel.isFirstOpenSlotGame = appConfig_Local.isFirstOpenSlotGame;
                        mainWindowViewModel.isFirstOpenWAM = appConfig_Local.isFirstOpenWAM;

                        // Runs before the bounds check below, which reads Windows_Width and
                        // Windows_Height from the view model.
                        mainWindowViewModel.UpdateWindowMaxSize(mainWindowViewModel.Scale, false);

                        // The casts truncate toward zero, so a saved left of 120.7 becomes 120 for
                        // the check only.
                        Rectangle appConfigWindowRect = new Rectangle(
                                (int)appConfig_Local.windowLeft,
                                (int)appConfig_Local.windowTop,
                                (int)mainWindowViewModel.Windows_Width,
                                (int)mainWindowViewModel.Windows_Height);

                        //It can not keep out of screen.
                        bool isLimitInBounds = true;

                        // If the window would sit off screen, only the view model moves to the
                        // default location. appConfig_Local keeps the saved coordinates until
                        // something overwrites them.
                        if (WindowHelper.IsOnScreen(appConfigWindowRect, isLimitInBounds, dpiScale))
                        {
                            mainWindowViewModel.Windows_Left = appConfig_Local.windowLeft;
                            mainWindowViewModel.Windows_Top = appConfig_Local.windowTop;
                        }
                        else
                        {
                            Logger.log_trace($"Position x:{appConfig_Local.windowLeft}, y:{appConfig_Local.windowTop} out of screen. Set to default.", System.Reflection.MethodBase.GetCurrentMethod());
                            mainWindowViewModel.Windows_Left = AppInfo.DefaultLocation_Left;
                            mainWindowViewModel.Windows_Top = AppInfo.DefaultLocation_Top;
                        }

                        // Compares calendar dates, so the open-days counter rises at most once per
                        // day. A stamp from yesterday evening and a launch this morning add 1, and
                        // a second launch the same day adds nothing. A stamp with a later date
                        // also adds nothing.
                        if (DateTime.Now.Date > appConfig_Local.OpenDays_TimeStamp.Date)
                        {
                            AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.OMNI_OpenDays, 1);
                        }
                        
                        // Updated in memory only; it reaches disk when the config is next saved.
                        appConfig_Local.OpenDays_TimeStamp = DateTime.Now;
                        AchievementHelper.UserRecord.SaveItem(UserUsageRecord_Tag.OMNI_LastLaunchDate, DataCollectionHelper.GetCurrentTime());
                    }
                }
                else
                {
                    isNeedToCreateNewConfig = true;
                }

                // Only scale, position, DPI scale and timestamp are reset here. Every other flag
                // keeps whatever appConfig already holds before it is pushed to the view model.
                if (isNeedToCreateNewConfig)
                {
                    AppConfig appConfig_Local = MainWindowViewModel.MainWindowViewModelHelper.appConfig;

                    appConfig_Local.appScale = AppInfo.DefaultScale;
                    appConfig_Local.windowLeft = AppInfo.DefaultLocation_Left;
                    appConfig_Local.windowTop = AppInfo.DefaultLocation_Top;
                    appConfig_Local.mDpiScale = dpiScale;
                    appConfig_Local.OpenDays_TimeStamp = DateTime.Now;
                    
                    AchievementHelper.UserRecord.SaveItem(UserUsageRecord_Tag.OMNI_LastLaunchDate, DataCollectionHelper.GetCurrentTime());
                    // A fresh config counts as one opened day, so a first launch or a discarded
                    // file starts the counter at once.
                    AchievementHelper.UserRecord.UpdateItem(UserUsageRecord_Tag.OMNI_OpenDays, 1);


                    mainWindowViewModel.Scale = appConfig_Local.appScale;
                    mainWindowViewModel.Windows_Left = appConfig_Local.windowLeft;
                    mainWindowViewModel.Windows_Top = appConfig_Local.windowTop;
                    mainWindowViewModel.isTopmost = appConfig_Local.isTopMost;
                    mainWindowViewModel.isApplyEffect = appConfig_Local.applyEffect;
                    mainWindowViewModel.isSupportMatrix = appConfig_Local.supportMatrix;
                    mainWindowViewModel.IntroWindow = appConfig_Local.introWindow;
                    mainWindowViewModel.isMute = appConfig_Local.isMute;
                    mainWindowViewModel.isSimpleMode = appConfig_Local.isSimpleMode;
                    mainWindowViewModel.isShowSystemStatus = appConfig_Local.isShowSystemInfoWindow;
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the view model with whatever was assigned before the throw.
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        
        /// <summary>
        /// It's for the time animation.
        /// </summary>
        /// <param name="AnimationKey"></param>
        /// <param name="animationData"></param>
        private static void LoadTimeAnimation(AnimationGroup AnimationKey, Animation_Data animationData)
        {
            try
            {
                // Reads the time animation config from a resource embedded in this assembly, not
                // from disk.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                // Get the namespace of the embedded resource
                string resource = assembly.GetManifestResourceNames()
                    .Single(str => str.EndsWith("Time.Config.json"));

                using (Stream resourceStream = assembly.GetManifestResourceStream(resource))
                using (StreamReader reader = new StreamReader(resourceStream))
                {
                    Animation_Data_Json _Animation_Data_Json = JsonConvert.DeserializeObject<Animation_Data_Json>(reader.ReadToEnd());

                    animationData.Animation_Parameter.MaxSize_H = _Animation_Data_Json.MaxSize_H;
                    animationData.Animation_Parameter.MaxSize_W = _Animation_Data_Json.MaxSize_W;
                    animationData.Animation_Parameter.Repeat_Offset_X = _Animation_Data_Json.Repeat_Offset_X;
                    animationData.Animation_Parameter.Repeat_Offset_Y = _Animation_Data_Json.Repeat_Offset_Y;
                    animationData.Animation_Parameter.Layer = _Animation_Data_Json.Layer;
                    foreach (AnimationFrame_Json_New _AnimationFrame_Json in _Animation_Data_Json.Frames)
                    {
                        AnimationFrame _AnimationFrame = new AnimationFrame();
                        if (!string.IsNullOrWhiteSpace(_AnimationFrame_Json.Image))
                        {
                            // Every frame with a non-blank image name uses the same packaged
                            // image, chosen by the string form of AnimationKey.Time; the name in
                            // the JSON only decides whether an image is set.
                            string imagePath = "pack://application:,,,/Resource/AnimationImage/Time/" + AnimationKey.Time.ToString() + ".png";

                            _AnimationFrame.ImageSource = ImageHelper.OpenBitmapImage(imagePath);
                        }
                        else
                        {
                            _AnimationFrame.ImagePath = "";
                        }

                        _AnimationFrame.Window_X = _AnimationFrame_Json.X;
                        _AnimationFrame.Window_Y = _AnimationFrame_Json.Y;
                        _AnimationFrame.Delay = _AnimationFrame_Json.Delay;
                        animationData.Frames.Add(_AnimationFrame);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the frames added so far stay in animationData.
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// If the file is not exist, return an empty list.
        /// </summary>
        /// <returns></returns>
        public static List<CustomizeAnimationPackage> LoadCustomizeConfig()
        {
            // Starts as an empty list, so a missing file or any exception returns it. A file
            // containing only null makes the result null.
            List<CustomizeAnimationPackage> customizeAnimationPackages = new List<CustomizeAnimationPackage>();

            try
            {
                string path = AppInfo.Path_CustomizeConfig;

                if (File.Exists(path))
                {
                    customizeAnimationPackages = JsonConvert.DeserializeObject<List<CustomizeAnimationPackage>>(File.ReadAllText(path));
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "File not exit.{0}", path);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return customizeAnimationPackages;
        }

        /// <summary>
        /// Returns an empty package when the file is missing or anything fails, so callers never
        /// get null from the missing-file or error paths.
        /// </summary>
        public static DialogContentPackage LoadDialogContentConfig()
        {
            DialogContentPackage dialogContentPackage = new DialogContentPackage();

            try
            {
                // Uses the cached path, so the language choice is fixed at the first call.
                string path = DialogContentConfigPath;

                if (File.Exists(path))
                {
                    string fileText = File.ReadAllText(path);

                    // Base64 text is DES-decrypted with AppInfo.Decrypt_Key before parsing; any
                    // other text is parsed as plain JSON. A decryption failure goes to the catch
                    // and returns the empty package.
                    if (EncryptHelper.isBase64(fileText))
                    {
                        dialogContentPackage = JsonConvert.DeserializeObject<DialogContentPackage>(EncryptHelper.DecryptByDES(fileText, AppInfo.Decrypt_Key));
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "File is not Base64, try read file directly.{0}", path);
                        dialogContentPackage = JsonConvert.DeserializeObject<DialogContentPackage>(File.ReadAllText(path));
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "File not exit.{0}", path);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return dialogContentPackage;
        }

        /// <summary>
        /// Serializes one item, indented, to savePath. No directory is created, so a missing parent
        /// folder throws and is only logged. Nothing signals failure to the caller.
        /// </summary>
        public static void WriteDialogContentItem(DialogContentItem dialogContentItem, string savePath)
        {
            try
            {
                string jsonString = JsonConvert.SerializeObject(dialogContentItem, Formatting.Indented);
                if (string.IsNullOrWhiteSpace(jsonString) || dialogContentItem == null)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : dialogContentItem is null or SerializeObject IsNullOrWhiteSpace : {0}", jsonString);
                    return;
                }

                File.WriteAllText(savePath, jsonString);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Empty until first read of DialogContentConfigPath, then reused for the rest of the
        /// process.
        /// </summary>
        private static string _DialogContentConfigPath = string.Empty;
        public static string DialogContentConfigPath
        {
            get
            {
                if (string.IsNullOrEmpty(_DialogContentConfigPath))
                {
                    _DialogContentConfigPath = GetDialogContentConfigPath();
                }

                return _DialogContentConfigPath;
            }
        }

        /// <summary>
        /// Picks the dialog file by culture. "zh-CN" selects zh_cn, "zh-TW" or any other name
        /// containing "zh" without "cn" selects zh_tw, and "en-US" or "fr-FR" selects en. The
        /// default path is kept when the chosen file does not exist or the lookup throws.
        /// </summary>
        private static string GetDialogContentConfigPath()
        {
            string path = AppInfo.Path_DialogContentConfig_Default;

            try
            {
                string path_temp;

                string CurrentCulture = MultiLanguageHelper.CurrentCulture;
                if (CurrentCulture.Contains("zh") || CurrentCulture.Contains("ZH"))
                {
                    if (CurrentCulture.Contains("cn") || CurrentCulture.Contains("CN"))
                    {
                        path_temp = AppInfo.Path_DialogContentConfig_zh_cn;
                    }
                    else
                    {
                        path_temp = AppInfo.Path_DialogContentConfig_zh_tw;
                    }
                }
                else
                {
                    path_temp = AppInfo.Path_DialogContentConfig_en;
                }

                // Falling back here means a missing translated file yields the default file rather
                // than an error.
                if (File.Exists(path_temp))
                {
                    path = path_temp;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return path;
        }

        /// <summary>
        /// Same pattern as LoadDialogContentConfig: Base64 text is DES-decrypted, anything else is
        /// parsed directly, and a missing file or failure returns a new empty config.
        /// </summary>
        public static DataCollectionConfig LoadDataCollectionConfig()
        {
            DataCollectionConfig dataCollectionConfig = new DataCollectionConfig();

            try
            {
                string path = AppInfo.Path_DataCollectionConfig;

                if (File.Exists(path))
                {
                    string fileText = File.ReadAllText(path);

                    if (EncryptHelper.isBase64(fileText))
                    {
                        dataCollectionConfig = JsonConvert.DeserializeObject<DataCollectionConfig>(EncryptHelper.DecryptByDES(fileText, AppInfo.Decrypt_Key));
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "File is not Base64, try read file directly.{0}", path);
                        dataCollectionConfig = JsonConvert.DeserializeObject<DataCollectionConfig>(File.ReadAllText(path));
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "File not exit.{0}", path);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return dataCollectionConfig;
        }

        /// <summary>
        /// Uses the embedded static-image config for timing and placement. Every frame shows the
        /// same file, named by parameter, from the static image folder under AppInfo.BaseDir.
        /// Frames are not cleared first.
        /// </summary>
        private static void LoadStaticImageToAnimation(string parameter, Animation_Data animationData)
        {
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

                // Get the namespace of the embedded resource
                string resource = assembly.GetManifestResourceNames()
                    .Single(str => str.EndsWith("StaticImage.Config.json"));

                using (Stream resourceStream = assembly.GetManifestResourceStream(resource))
                using (StreamReader reader = new StreamReader(resourceStream))
                {
                    Animation_Data_Json _Animation_Data_Json = JsonConvert.DeserializeObject<Animation_Data_Json>(reader.ReadToEnd());

                    animationData.Animation_Parameter.MaxSize_H = _Animation_Data_Json.MaxSize_H;
                    animationData.Animation_Parameter.MaxSize_W = _Animation_Data_Json.MaxSize_W;
                    animationData.Animation_Parameter.Repeat_Offset_X = _Animation_Data_Json.Repeat_Offset_X;
                    animationData.Animation_Parameter.Repeat_Offset_Y = _Animation_Data_Json.Repeat_Offset_Y;
                    animationData.Animation_Parameter.Layer = _Animation_Data_Json.Layer;
                    foreach (AnimationFrame_Json_New _AnimationFrame_Json in _Animation_Data_Json.Frames)
                    {
                        AnimationFrame _AnimationFrame = new AnimationFrame();
                        string imagePath = Path.Combine(AppInfo.BaseDir, AppInfo.FolderName_StaticImage, parameter);
                        if (!string.IsNullOrWhiteSpace(imagePath))
                        {
                            _AnimationFrame.ImageSource = ImageHelper.OpenBitmapImage(imagePath);
                        }
                        else
                        {
                            _AnimationFrame.ImagePath = "";
                        }

                        _AnimationFrame.Window_X = _AnimationFrame_Json.X;
                        _AnimationFrame.Window_Y = _AnimationFrame_Json.Y;
                        _AnimationFrame.Delay = _AnimationFrame_Json.Delay;
                        animationData.Frames.Add(_AnimationFrame);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Serializes indented, passes the text through EncryptHelper.Protect and overwrites
        /// UserUsageRecord.config. A null record serializes to "null", which is logged and not
        /// written.
        /// </summary>
        public static void SaveUserUsageData(UserRecordDictionary userRecord)
        {
            try
            {
                string jsonString = JsonConvert.SerializeObject(userRecord, Formatting.Indented);
                if (string.IsNullOrWhiteSpace(jsonString) || userRecord == null)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : keyValuePairs is null or SerializeObject IsNullOrWhiteSpace : {0}", jsonString);
                }
                else
                {
                    string jsonStringProtected = EncryptHelper.Protect(jsonString);

                    // Created here because this save may run before the app config has ever
                    // created the folder.
                    if (!Directory.Exists(AppInfo.ConfigDir))
                    {
                        Directory.CreateDirectory(AppInfo.ConfigDir);
                    }
                    File.WriteAllText(Path.Combine(AppInfo.ConfigDir, "UserUsageRecord.config"), jsonStringProtected);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Returns null when the file is missing, UnProtect fails or the JSON is invalid, so
        /// callers must handle null.
        /// </summary>
        public static UserRecordDictionary LoadUserUsageData()
        {
            try
            {
                string configPath = Path.Combine(AppInfo.ConfigDir, "UserUsageRecord.config");

                if (File.Exists(configPath))
                {
                    Logger.WriteLog(LogType.INFO_LOG, "configPath : {0}", configPath);
                    return JsonConvert.DeserializeObject<UserRecordDictionary>(EncryptHelper.UnProtect(File.ReadAllText(configPath)));
                }
                else
                {
                    Logger.WriteLog(LogType.INFO_LOG, "File not exists. configPath : {0}", configPath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Same flow as SaveUserUsageData, writing UserAchievementData.config.
        /// </summary>
        public static void SaveUserAchievementData(AchievementData achievementData)
        {
            try
            {
                string jsonString = JsonConvert.SerializeObject(achievementData, Formatting.Indented);
                if (string.IsNullOrWhiteSpace(jsonString) || achievementData == null)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : keyValuePairs is null or SerializeObject IsNullOrWhiteSpace : {0}", jsonString);
                }
                else
                {
                    string jsonStringProtected = EncryptHelper.Protect(jsonString);

                    if (!Directory.Exists(AppInfo.ConfigDir))
                    {
                        Directory.CreateDirectory(AppInfo.ConfigDir);
                    }
                    File.WriteAllText(Path.Combine(AppInfo.ConfigDir, "UserAchievementData.config"), jsonStringProtected);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// A non-blank custumizePath replaces the default file. With isRunUnProtect false the text
        /// is parsed as plain JSON. Returns null when the file is missing or anything fails.
        /// </summary>
        public static AchievementData LoadUserAchievementData(string custumizePath = "", bool isRunUnProtect = true)
        {
            try
            {
                string configPath = Path.Combine(AppInfo.ConfigDir, "UserAchievementData.config");
                if (!string.IsNullOrWhiteSpace(custumizePath))
                {
                    configPath = custumizePath;
                }

                if (File.Exists(configPath))
                {
                    Logger.WriteLog(LogType.INFO_LOG, "configPath : {0}", configPath);

                    string jsonString = File.ReadAllText(configPath);
                    if (isRunUnProtect)
                    {
                        jsonString = EncryptHelper.UnProtect(jsonString);
                    }

                    return JsonConvert.DeserializeObject<AchievementData>(jsonString);
                }
                else
                {
                    Logger.WriteLog(LogType.INFO_LOG, "File not exists. configPath : {0}", configPath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return null;
        }
    }
}
