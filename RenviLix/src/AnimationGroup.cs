/*
 * Describes one animation by its layer, up to three tag fields and a time, and maps that
 * description to a location on disk. GetAnimationPath picks a directory from the layer and a file
 * name from the tag, then builds a DLL path, an image folder path or a bare name depending on the
 * image type. Equals and GetHashCode both use all five fields, so two groups built with the same
 * values compare equal and hash alike.
 */
using System;

namespace RenviLix
{
    public class AnimationGroup
    {
        public AnimationLayer Layer;
        public AnimationTag_Background Background;
        public AnimationTag_Action Character_Action;
        public AnimationTag_Foreground Foreground;
        /// <summary>
        /// Included in both equality and hashing, and stays 0 unless the action constructor
        /// supplies a value.
        /// </summary>
        public int Time;

        public AnimationGroup() { }

        public AnimationGroup(AnimationLayer layer)
        {
            this.Layer = layer;
        }

        public AnimationGroup(AnimationLayer layer, AnimationTag_Background animationTag_Background)
        {
            this.Layer = layer;
            this.Background = animationTag_Background;
        }

        public AnimationGroup(AnimationLayer layer, AnimationTag_Action animationTag_Action, int time = 0)
        {
            this.Layer = layer;
            this.Character_Action = animationTag_Action;
            this.Time = time;
        }
        /// <summary>
        /// Character and Background layers both use the Action directory, and Character_Matrix uses
        /// Matrix. Any other layer leaves directory and file name empty, and Path.Combine skips
        /// those empty segments.
        /// </summary>
        public static string GetAnimationPath(AnimationGroup animationGroup, ImageType imageType, string basePath, string Parameter = "")
        {
            string fileName = "";
            string directory = "";

            switch (animationGroup.Layer)
            {
                case AnimationLayer.Character:
                    directory = "Action";
                    fileName = animationGroup.Character_Action.ToString();
                    break;

                case AnimationLayer.Background:
                    directory = "Action";
                    fileName = animationGroup.Background.ToString() + "_Background";
                    break;

                case AnimationLayer.Character_Matrix:
                    directory = "Matrix";
                    fileName = animationGroup.Character_Action.ToString();
                    break;
            }

            if (imageType == ImageType.dll)
            {
                // The test reads Character_Action whatever the layer, and this path gets no .dll
                // suffix and no existence check.
                if (animationGroup.Character_Action == AnimationTag_Action.CustomizedPath && !string.IsNullOrWhiteSpace(Parameter))
                {
                    //跳過 path convert 且 parameter 不為空 直接組合資料夾
                    return System.IO.Path.Combine(basePath, directory, "Image_Dll", Parameter);
                }
                //Handle non-user generated action path
                string pathFromSettings = System.IO.Path.Combine(basePath, directory, "Image_Dll", FilePathHelper.ConvertActionPath(animationGroup, Parameter, animationGroup.Layer));
                if (System.IO.File.Exists(pathFromSettings))
                {
                    return pathFromSettings;
                }
                //DLL not found -> use original path(eventName/action)
                string dllPath = System.IO.Path.Combine(basePath, directory, "Image_Dll", fileName) + ".dll";
                Logger.WriteLog(LogType.INFO_LOG, "Use the origin path, dll not exist : {0}. Return unconverted path : {1}", pathFromSettings, dllPath);
                return dllPath;
            }
            else if (imageType == ImageType.image)
            {
                return System.IO.Path.Combine(basePath, directory, fileName);
            }
            else
            {
                Logger.log_error("Error ImageType : " + imageType.ToString(), 0, System.Reflection.MethodInfo.GetCurrentMethod());
                // Returns only the file name, not a full path, after logging.
                return fileName;
            }
        }
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // FNV-1 style mixing starts from the offset basis, then multiplies by 16777619 and
                // XORs in each field. Unchecked lets the cast of 2166136261, which is above
                // int.MaxValue, compile, and lets the products wrap on overflow.
                int hash = (int)2166136261;
                hash = (hash * 16777619) ^ this.Layer.GetHashCode();
                hash = (hash * 16777619) ^ this.Background.GetHashCode();
                hash = (hash * 16777619) ^ this.Character_Action.GetHashCode();
                hash = (hash * 16777619) ^ this.Foreground.GetHashCode();
                hash = (hash * 16777619) ^ this.Time.GetHashCode();
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for a null or non-AnimationGroup argument, which gives
            // false. A derived instance with equal fields counts as equal.
            var ani = obj as AnimationGroup;

            return ani != null && ani.Layer == this.Layer &&
                        ani.Background == this.Background &&
                        ani.Character_Action == this.Character_Action &&
                        ani.Foreground == this.Foreground &&
                        ani.Time == this.Time;
        }
    }
}
