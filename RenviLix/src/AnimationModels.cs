using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RenviLix
{
    /// <summary>One frame: a WPF image (loaded from ImagePath on first use when not set), a matrix bitmap, offset and delay.</summary>
    public class AnimationFrame : IDisposable
    {
        /// <summary>
        /// The image is loaded once and then cached. After Dispose clears the cache, the next read
        /// loads it again from ImagePath. With no ImagePath it stays null.
        /// </summary>
        private ImageSource _ImageSource;
        public ImageSource ImageSource
        {
            get
            {
                if (_ImageSource == null && !string.IsNullOrEmpty(ImagePath))
                {
                    _ImageSource = ImageHelper.OpenBitmapImage(ImagePath);
                }
                return _ImageSource;
            }
            set { _ImageSource = value; }
        }
        public System.Drawing.Bitmap BitmapImageSource { get; set; }
        public string ImagePath { get; set; }
        public int Window_X { get; set; }
        public int Window_Y { get; set; }
        /// <summary>ms</summary>
        public int Delay { get; set; }

        public AnimationFrame Clone()
        {
            // MemberwiseClone shares ImageSource, ImagePath and the other values with the
            // original. Only the bitmap is copied below, so disposing either frame leaves the
            // other's bitmap intact.
            var frame = (AnimationFrame)MemberwiseClone();
            frame.BitmapImageSource = (System.Drawing.Bitmap)BitmapImageSource?.Clone();
            return frame;
        }

        public void Dispose()
        {
            // A second call finds the bitmap already null and releases nothing more.
            BitmapImageSource?.Dispose();
            BitmapImageSource = null;
            _ImageSource = null;
        }
    }

    public class AnimationParameter
    {
        public int MaxSize_H { get; set; }
        public int MaxSize_W { get; set; }
        public int Repeat_Offset_X { get; set; }
        public int Repeat_Offset_Y { get; set; }
        public AnimationLayer Layer { get; set; }
    }

    /// <summary>The frames of one animation part and its parameters.</summary>
    public class Animation_Data
    {
        public AnimationParameter Animation_Parameter { get; set; } = new AnimationParameter();
        public List<AnimationFrame> Frames { get; set; } = new List<AnimationFrame>();
    }

    /// <summary>Config.json of an animation.</summary>
    public class Animation_Data_Json
    {
        /// <summary>
        /// Same four values and Layer as AnimationParameter, with the frames in their JSON form.
        /// </summary>
        public int MaxSize_H { get; set; }
        public int MaxSize_W { get; set; }
        public int Repeat_Offset_X { get; set; }
        public int Repeat_Offset_Y { get; set; }
        public AnimationLayer Layer { get; set; }
        public List<AnimationFrame_Json_New> Frames { get; set; } = new List<AnimationFrame_Json_New>();
    }

    public class AnimationEndEventArgs : EventArgs
    {
        public AnimationTag_Action AnimationTag_Action { get; set; }

        public AnimationEndEventArgs(AnimationTag_Action animationTag_Action)
        {
            AnimationTag_Action = animationTag_Action;
        }
    }

    /// <summary>A customised animation (CustomizeConfig.json) and the base of DialogContentItem.</summary>
    public class CustomizeAnimationItem
    {
        /// <summary>
        /// Order fixes the member order when serialised: Action first, Weights last.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(Order = 1)]
        public AnimationTag_Action Action;
        [Newtonsoft.Json.JsonProperty(Order = 2)]
        public AnimationLayer Layer = AnimationLayer.Character;
        [Newtonsoft.Json.JsonProperty(Order = 3)]
        public string ActionPar = "";
        [Newtonsoft.Json.JsonProperty(Order = 4)]
        public int Level;
        [Newtonsoft.Json.JsonProperty(Order = 5)]
        public int TimeOut;
        [Newtonsoft.Json.JsonProperty(Order = 6)]
        public int Repeat_Count_Max;
        [Newtonsoft.Json.JsonProperty(Order = 7)]
        public int Repeat_Count_min;
        [Newtonsoft.Json.JsonProperty(Order = 8)]
        public int Weights = 1;

        public CustomizeAnimationItem()
        {
        }

        public CustomizeAnimationItem(AnimationTag_Action action)
        {
            Action = action;
        }

        public CustomizeAnimationItem(AnimationTag_Action action, int weights)
        {
            Action = action;
            Weights = weights;
        }
    }

    /// <summary>One entry of CustomizeConfig.json.</summary>
    public class CustomizeAnimationPackage
    {
        public EventType CustomizePackageEventType;
        public TimeType CustomizePackageTimeType;
        public DateTime StartTime;
        public DateTime EndTime;
        public List<CustomizeAnimationItem> CustomizeAnimationList = new List<CustomizeAnimationItem>();
    }
}
