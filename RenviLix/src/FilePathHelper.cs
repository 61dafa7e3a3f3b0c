/*
 * Locates asset files under the application base directory and maps animation actions to asset
 * file names. GetSoundPath picks a random .wav from Sound/Alarm for the character's Alarm action.
 * GetStaticImage lists .png files through GetDirectoryFiles_Extensions and steps through them,
 * keeping the last pick in the shared static CurrentStaticImage so that successive calls depend on
 * one another. ConvertActionPath is a lookup from an action, a parameter string and a layer to a
 * file name, and GrandAccess adds a full-control rule for the current Windows user to a directory.
 * Each method catches exceptions and logs them, returning an empty string, the list gathered so
 * far, or false instead of propagating them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Security.AccessControl;
using System.Security.Principal;

namespace RenviLix
{
    /// <summary>
    /// Holds only static members; the one piece of state is CurrentStaticImage, which
    /// GetStaticImage reads and rewrites on every call.
    /// </summary>
    public class FilePathHelper
    {

        /// <summary>
        /// GetSoundPath
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="eventParameter"></param>
        /// <returns></returns>
        public static string GetSoundPath(AnimationLayer layer, EventParameter eventParameter)
        {
            // Stays empty unless a file is found, so callers get "" for a non-Character layer, a
            // non-Alarm action, an empty folder or any exception.
            string path = "";
            try
            {
                // Only the Character layer combined with the Alarm action yields a path; every
                // other combination falls through to return "".
                if (layer == AnimationLayer.Character)
                {
                    // A null eventParameter or a null AnimationGroupParameter throws here, and the
                    // catch below turns that into an empty result.
                    if (eventParameter.AnimationGroupParameter.Character_Action == AnimationTag_Action.Alarm)
                    {
                        // Searches Sound/Alarm and all its subfolders, keeping only names ending
                        // in ".wav" by a case-sensitive match, so ".WAV" files are skipped; a
                        // missing folder throws and is caught below.
                        string[] allFiles = Directory.GetFiles(Path.Combine(AppInfo.BaseDir, "Sound", "Alarm"), "*.*", SearchOption.AllDirectories).Where(x => x.EndsWith(".wav")).ToArray();

                        if (allFiles.Count() == 0)
                        {
                            Logger.WriteLog(LogType.ERROR_LOG, "Error : No acceptable file in the folder.");
                            // path is still "" here, so an empty folder gives the same result as a
                            // non-matching action, apart from the log entry.
                            return path;
                        }

                        // The random value is reduced modulo the file count to give an index from
                        // 0 to count-1, provided the value is non-negative; with 3 files and a
                        // value of 47, 47 % 3 = 2 selects the third file.
                        int index = (MathExtension.GetRandomValue(1, 100) % allFiles.Count());

                        path = allFiles[index];
                    }
                }        
            }
            catch (Exception e)
            {
                // No path has been assigned by the time anything can throw, so an exception always
                // leads to returning "".
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}" , e.ToString());
            }

            return path;
        }

        /// <summary>
        /// 依據 Extensions 抓取指定資料夾內，所有檔案
        /// </summary>
        /// <param name="folderPath">資料夾完整路徑</param>
        /// <returns></returns>
        public static List<string> GetDirectoryFiles_Extensions(string folderPath, List<string> Extensions)
        {
            // The caller always gets a list and never null; it is empty when nothing matched or
            // when enumeration failed.
            List<string> files = new List<string>();

            try
            {
                // The whole folder tree is enumerated again for each extension, so results are
                // grouped by extension in list order, and a file that matches two extensions is
                // added twice.
                foreach (string extension in Extensions)
                {
                    string[] allFiles = new string[0];
                    // An inner try lets one failed enumeration be logged and skipped without
                    // losing files already gathered for earlier extensions.
                    try
                    {
                        allFiles =
                        Directory.GetFiles(folderPath, "*.*", SearchOption.AllDirectories)
                        .Where(x => x.EndsWith(extension)).ToArray();
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
                        // Skips only the current extension; the loop continues with the next one,
                        // which reads the same folder again.
                        continue;
                    }

                    foreach (var item in allFiles)
                    {
                        files.Add(item);
                    }
                }

                // An empty result is only logged, not thrown; callers such as GetStaticImage must
                // check Count themselves.
                if (files.Count() == 0)
                {
                    Logger.log_error("Error : No acceptable file in the folder.", 0, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the per-extension try, such as a null Extensions list,
                // and returns whatever was gathered before the failure.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }

            return files;
        }

        /// <summary>
        /// Full path of the image last returned by GetStaticImage; "" means no image has been
        /// chosen yet, and it is reset to "" when the folder is empty or a lookup fails.
        /// </summary>
        public static string CurrentStaticImage = "";
        /// <summary>
        /// Keys: "O" moves to the next image, "P" to the previous one, "S" returns the current one,
        /// "E" picks a random one, and any other key logs and keeps the current index; movement
        /// wraps around at both ends of the list.
        /// </summary>
        public static string GetStaticImage(string key)
        {
            // Remains "" when the folder has no .png files or an exception occurs, and that empty
            // value is then stored in CurrentStaticImage below.
            string path = "";

            try
            {
                // Static Image is graffiti .....(.png)
                List<string> images = FilePathHelper.GetDirectoryFiles_Extensions(Path.Combine(AppInfo.BaseDir, AppInfo.FolderName_StaticImage), 
                                                                                  new List<string> { ".png" });
              
                // The list is rebuilt from disk on every call, so adding or removing files changes
                // the order that the next and previous keys step through.
                if (images.Count > 0)
                {
                    // The first call, or the first one after a reset, returns the first image
                    // whatever the key is, and stores it as the current image.
                    if (string.IsNullOrEmpty(CurrentStaticImage))
                    {
                        CurrentStaticImage = images[0];
                        return images[0];
                    }

                    // IndexOf returns -1 when the stored path is no longer in the list; "O" then
                    // gives 0, "P" gives -2 and wraps to the last image, and an unknown key wraps
                    // -1 to the last image.
                    int i = images.IndexOf(CurrentStaticImage);

                    // A null key throws on Equals; the catch then clears CurrentStaticImage, so
                    // the next call starts again from the first image.
                    if (key.Equals("O"))
                    {
                        i++;
                    }
                    else if (key.Equals("S"))
                    {
                        // Returns the stored path without checking the list, so it can return a
                        // path that was removed from disk since the last call.
                        return CurrentStaticImage;
                    }
                    else if (key.Equals("P"))
                    {
                        i--;
                    }
                    else if (key.Equals("E"))
                    {
                        // Whatever range GetRandomValue returns, the wrap checks below force the
                        // index back into 0..Count-1.
                        i = MathExtension.GetRandomValue(0, images.Count - 1);
                    }
                    else
                    {
                        Logger.WriteLog(LogType.DEBUG_LOG, "Unknown key : {0}" , key);
                    }

                    // Wraps around in both directions: with 5 images, "P" at index 0 gives -1 and
                    // becomes 4, and "O" at index 4 gives 5 and becomes 0.
                    if (i < 0)
                    {
                        i = images.Count - 1;
                    }
                    else if (i >= (images.Count))
                    {
                        i = 0;
                    }

                    path = images[i];                        
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}" , e.ToString());
            }

            // Reached on success, on an empty folder and after an exception; the early returns
            // above skip it, having already set or kept the stored value.
            CurrentStaticImage = path;
            return path;
        }

        /// <summary>
        /// ConvertActionPath
        /// </summary>
        /// <param name="action"></param>
        /// <param name="Parameter"></param>
        /// <param name="animationLayer"></param>
        /// <returns></returns>
        public static string ConvertActionPath(AnimationGroup animationGroup, string Parameter, AnimationLayer animationLayer)
        {
            // Actions with no case, and Parameter values that a Parameter-dependent case doesn't
            // match, leave this empty; a null animationGroup throws and also ends as "".
            string result = "";
            try
            {
                // Several actions share one file, for example Stepping_Right, WalkAround_Right and
                // WalkAround_Right_Run all map to RandomStand_3.dll, so one file name doesn't
                // identify a single action.
                switch (animationGroup.Character_Action)
                {
                    // Basic Animation 基本行為之動畫
                    case AnimationTag_Action.Sit:
                        result = "Basic_1.dll";
                        break;
                    case AnimationTag_Action.Stand:
                        result = "Basic_2.dll";
                        break;
                    case AnimationTag_Action.Appear:
                        result = "Basic_3.dll";
                        break;
                    case AnimationTag_Action.Disappear:
                        result = "Basic_4.dll";
                        break;

                    // Event Animation 事件之動畫
                    case AnimationTag_Action.Brick:
                        result = "Event_1.dll";
                        break;
                    case AnimationTag_Action.OClock:
                        result = "Event_2.dll";
                        break;
                    case AnimationTag_Action.Charging:
                        result = "Event_3.dll";
                        break;
                    case AnimationTag_Action.FullPower:
                        result = "Event_4.dll";
                        break;
                    case AnimationTag_Action.LowPower:
                        result = "Event_5.dll";
                        break;
                    case AnimationTag_Action.Angry:
                        result = "Event_6.dll";
                        break;
                    case AnimationTag_Action.Happy:
                        result = "Event_7.dll";
                        break;
                    case AnimationTag_Action.Jump:
                        result = "Event_8.dll";
                        break;

                    // Interactive Stand Animation 互動站立之動畫
                    case AnimationTag_Action.Mask:
                        result = "InteractiveStand_1.dll";
                        break;
                    case AnimationTag_Action.SprayPaint:
                        result = "InteractiveStand_2.dll";
                        break;
                    case AnimationTag_Action.Walk_Right:
                        result = "InteractiveStand_3.dll";
                        break;
                    case AnimationTag_Action.Walk_Left:
                        result = "InteractiveStand_4.dll";
                        break;

                    // Random Stand Animation 隨機播放站立類型之動畫
                    case AnimationTag_Action.Dance:
                        result = "RandomStand_1.dll";
                        break;
                    case AnimationTag_Action.Gun:
                        result = "RandomStand_2.dll";
                        break;
                    case AnimationTag_Action.Stepping_Right:
                        result = "RandomStand_3.dll";
                        break;
                    case AnimationTag_Action.Stepping_Left:
                        result = "RandomStand_4.dll";
                        break;
                    case AnimationTag_Action.Stand_2:
                        result = "RandomStand_5.dll";
                        break;
                    case AnimationTag_Action.PlayGame:
                        result = "RandomStand_6.dll";
                        break;
                    case AnimationTag_Action.TakeOutHead:
                        result = "RandomStand_7.dll";
                        break;
                    case AnimationTag_Action.Relieved:
                        result = "RandomStand_8.dll";
                        break;
                    case AnimationTag_Action.Music:
                        result = "RandomStand_9.dll";
                        break;
                    case AnimationTag_Action.Cool:
                        result = "RandomStand_10.dll";
                        break;
                    case AnimationTag_Action.MakeItRain:
                        result = "RandomStand_11.dll";
                        break;

                    // Simple Animation 簡約之動畫
                    case AnimationTag_Action.Minimized:
                        // Parameter is compared with ==, an exact ordinal match that doesn't throw
                        // on null; "Icon", null or any other value leaves the result empty for
                        // this action.
                        if (Parameter == "Role")
                            result = "Simple_1.dll";
                        else if(Parameter == "Effect")
                            result = "Simple_2.dll";
                        break;
                    case AnimationTag_Action.Minimized_2:
                        if (Parameter == "Role")
                            result = "Simple_1_2.dll";
                        else if (Parameter == "Effect")
                            result = "Simple_2_2.dll";
                        else if (Parameter == "Icon")
                            result = "Simple_3.dll";
                        break;
                    case AnimationTag_Action.Minimized_Revert:
                        if (Parameter == "Role")
                            result = "Simple_4.dll";
                        else if (Parameter == "Effect")
                            result = "Simple_5.dll";
                        else if (Parameter == "Icon")
                            result = "Simple_6.dll";
                        break;
                    // Like Minimized, this action has no "Icon" branch, so "Icon" yields an empty
                    // result.
                    case AnimationTag_Action.Minimized_Revert_2:
                        if (Parameter == "Role")
                            result = "Simple_4_2.dll";
                        else if (Parameter == "Effect")
                            result = "Simple_5_2.dll";
                        break;

                    // Walk Around Animation 環繞走動之動畫
                    case AnimationTag_Action.WalkAround_Up:
                        result = "WalkAround_6.dll";
                        break;
                    case AnimationTag_Action.WalkAround_RU:
                        result = "WalkAround_2.dll";
                        break;
                    case AnimationTag_Action.WalkAround_Right:
                        result = "RandomStand_3.dll";
                        break;
                    case AnimationTag_Action.WalkAround_RD:
                        result = "WalkAround_2.dll";
                        break;
                    case AnimationTag_Action.WalkAround_Down:
                        result = "WalkAround_2.dll";
                        break;
                    case AnimationTag_Action.WalkAround_LD:
                        result = "WalkAround_6.dll";
                        break;
                    case AnimationTag_Action.WalkAround_Left:
                        result = "RandomStand_4.dll";
                        break;
                    case AnimationTag_Action.WalkAround_LU:
                        result = "WalkAround_6.dll";
                        break;
                    case AnimationTag_Action.WalkAround_Right_Run:
                        result = "RandomStand_3.dll";
                        break;
                    case AnimationTag_Action.WalkAround_Left_Run:
                        result = "RandomStand_4.dll";
                        break;

                    // Feed
                    case AnimationTag_Action.Feed_Covet:
                        result = "Feed_1.dll";
                        break;
                    case AnimationTag_Action.Feed_Sulkily:
                        result = "Feed_2.dll";
                        break;
                    case AnimationTag_Action.Feed_Hungry:
                        result = "Feed_3.dll";
                        break;
                    case AnimationTag_Action.Feed_Feeding:
                        // Unlike the Minimized cases, any unmatched Parameter here, including
                        // null, falls back to Feed_4.dll, so these two actions never return "".
                        if (Parameter == "Role")
                            result = "Feed_4.dll"; 
                        else if (Parameter == "Effect_Lightning")
                            result = "Feed_5.dll";
                        else if (Parameter == "Effect_Ball")
                            result = "Feed_6.dll";
                        else
                            result = "Feed_4.dll";  // Character
                        break;
                    case AnimationTag_Action.Feed_Foraging:
                        if (Parameter == "Role")
                            result = "Feed_4.dll"; 
                        else if (Parameter == "Effect_Lightning")
                            result = "Feed_5.dll";
                        else if (Parameter == "Effect_Ball")
                            result = "Feed_6.dll";
                        else
                            result = "Feed_4.dll";  // Character
                        break;
                    case AnimationTag_Action.Feed_Lightning:
                        result = "Feed_5.dll";  // Effect
                        break;
                    case AnimationTag_Action.Feed_ElectromagneticBall:
                        result = "Feed_6.dll";  // Effect
                        break;

                    // DestroyMode
                    case AnimationTag_Action.DestroyMode_HammerTime_Big_Force:
                        result = "DestroyMode_1.dll";
                        break;
                    case AnimationTag_Action.DestroyMode_HammerTime_Samll_Force:
                        // This is the only case that reads animationLayer: the Character_Matrix
                        // layer reuses the big-force file, and every other layer gets
                        // DestroyMode_2.dll.
                        if (animationLayer == AnimationLayer.Character_Matrix)
                            result = "DestroyMode_1.dll";
                        else
                            result = "DestroyMode_2.dll";
                        break;
                    case AnimationTag_Action.DestroyMode_Graffiti:
                        result = "DestroyMode_3.dll";
                        break;

                    // Achievement
                    case AnimationTag_Action.Shattered_Animation_Big:
                        result = "Achievement_1.dll";
                        break;
                    case AnimationTag_Action.Shattered_Animation_Small:
                        result = "Achievement_2.dll";
                        break;
                    case AnimationTag_Action.Eager_To_Try:
                        result = "Achievement_3.dll";
                        break;
                    case AnimationTag_Action.Mission_Monitoring:
                        result = "Achievement_4.dll";
                        break;
                    case AnimationTag_Action.OMNI_Airplane:
                        result = "Achievement_5.dll";
                        break;

                    // Slot Game
                    case AnimationTag_Action.SlotDebut:
                        result = "SlotGame_1.dll";
                        break;
                    case AnimationTag_Action.SlotLeave:
                        result = "SlotGame_2.dll";
                        break;
                    case AnimationTag_Action.SlotLose_Machine:
                        result = "SlotGame_3.dll";
                        break;
                    case AnimationTag_Action.SlotLose_Pointer:
                        result = "SlotGame_4.dll";
                        break;
                    case AnimationTag_Action.SlotLose_Pole:
                        result = "SlotGame_5.dll";
                        break;
                    case AnimationTag_Action.SlotOperation_Machine:
                        result = "SlotGame_6.dll";
                        break;
                    case AnimationTag_Action.SlotOperation_Pointer:
                        result = "SlotGame_7.dll";
                        break;
                    case AnimationTag_Action.SlotOperation_Pole:
                        result = "SlotGame_8.dll";
                        break;
                    case AnimationTag_Action.SlotPullDown_Effect:
                        result = "SlotGame_9.dll";
                        break;
                    case AnimationTag_Action.SlotPullDown_Machine:
                        result = "SlotGame_10.dll";
                        break;
                    case AnimationTag_Action.SlotPullDown_OMNI:
                        result = "SlotGame_11.dll";
                        break;
                    case AnimationTag_Action.SlotPullDown_OMNI_Effect:
                        result = "SlotGame_12.dll";
                        break;
                    case AnimationTag_Action.SlotPullDown_Pointer:
                        result = "SlotGame_13.dll";
                        break;
                    case AnimationTag_Action.SlotPullDown_Pole:
                        result = "SlotGame_14.dll";
                        break;
                    case AnimationTag_Action.SlotRelease_Machine:
                        result = "SlotGame_15.dll";
                        break;
                    case AnimationTag_Action.SlotRelease_Pointer:
                        result = "SlotGame_16.dll";
                        break;
                    case AnimationTag_Action.SlotRelease_Pole:
                        result = "SlotGame_17.dll";
                        break;
                    case AnimationTag_Action.SlotWin_Machine:
                        result = "SlotGame_19.dll";
                        break;
                    case AnimationTag_Action.SlotWin_Pointer:
                        result = "SlotGame_20.dll";
                        break;
                    case AnimationTag_Action.SlotWin_Pole:
                        result = "SlotGame_21.dll";
                        break;
                    case AnimationTag_Action.SlotStandBy_Machine:
                        result = "SlotGame_22.dll";
                        break;
                    case AnimationTag_Action.SlotStandBy_Pointer:
                        result = "SlotGame_23.dll";
                        break;
                    case AnimationTag_Action.SlotStandBy_Pole:
                        result = "SlotGame_24.dll";
                        break;
                    case AnimationTag_Action.SlotResult_Pointer:
                        result = "SlotGame_25.dll";
                        break;

                    // WhackAMole
                    case AnimationTag_Action.WAM_HammerDebut:
                        result = "WAM_1.dll";
                        break;
                    case AnimationTag_Action.WAM_HammerHit:
                        result = "WAM_2.dll";
                        break;
                    case AnimationTag_Action.WAM_HammerHitMiss:
                        result = "WAM_3.dll";
                        break;
                    case AnimationTag_Action.WAM_HammerLeave:
                        result = "WAM_4.dll";
                        break;
                    case AnimationTag_Action.WAM_OMNIAppear:
                        result = "WAM_5.dll";
                        break;
                    case AnimationTag_Action.WAM_OMNIHit:
                        result = "WAM_6.dll";
                        break;
                    case AnimationTag_Action.WAM_OMNIMissHit:
                        result = "WAM_7.dll";
                        break;

                    // ShootingPlane
                    case AnimationTag_Action.ShootingPlaneGameOver_01:
                        result = "ShootingPlane_1.dll";
                        break;
                    case AnimationTag_Action.ShootingPlaneGameOver_02:
                        result = "ShootingPlane_2.dll";
                        break;
                    case AnimationTag_Action.ShootingPlaneDebut:
                        result = "ShootingPlane_3.dll";
                        break;
                    case AnimationTag_Action.ShootingPlaneLeave:
                        result = "ShootingPlane_4.dll";
                        break;

                    // Introduction Window
                    case AnimationTag_Action.IntroWindowPage3:
                        result = "Introduction_1.dll";
                        break;
                    case AnimationTag_Action.IntroWindowMouse:
                        result = "Introduction_2.dll";
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}" , e.ToString());
            }

            return result;
        }
        /// <summary>
        /// Returns true only when the updated access-control list was written back without an
        /// exception; any failure is logged and gives false.
        /// </summary>
        public static bool GrandAccess(string fullPath)
        {
            try
            {
                // A missing directory makes GetAccessControl throw, which is caught below and
                // gives false.
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                // Adds an Allow rule with full control for the SID of the account running the
                // process; ContainerInherit and ObjectInherit combined with NoPropagateInherit
                // apply it to the folder and its direct child files and folders, but not to deeper
                // levels.
                dSecurity.AddAccessRule(new FileSystemAccessRule(
                                                    WindowsIdentity.GetCurrent().User, 
                                                    FileSystemRights.FullControl,
                                                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                    PropagationFlags.NoPropagateInherit, 
                                                    AccessControlType.Allow));

                // AddAccessRule changes only the in-memory descriptor; the rule takes effect only
                // once it is written here, which needs permission to change the folder's
                // access-control list.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}" , e.ToString());
                return false;
            }

            return true;
        }
    }
}
