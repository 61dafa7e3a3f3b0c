/*
 * Holds one sentence of dialog text with its start frame, an optional end frame and a
 * DialogContentTextSetting that gives font family, weight, size, brush and style. Both classes can
 * be built by Json.NET through their [JsonConstructor] constructors or directly in code. Any
 * member that a constructor does not assign keeps its field initializer.
 */
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenviLix
{
    /// <summary>
    /// EndFrame stays -1 unless one of two things sets it: the four-argument constructor, or, for
    /// Json.NET, an EndFrame member in the JSON, which is written after the three-argument
    /// constructor runs.
    /// </summary>
    public class ContentItem
    {
        /// <summary>
        /// 句子內容
        /// </summary>
        public string Content = string.Empty;

        /// <summary>
        /// 句子開始時間(Frame)
        /// </summary>
        public int StartFrame;

        /// <summary>
        /// 句子結束時間(Frame)
        /// </summary>
        public int EndFrame = -1;

        /// <summary>
        /// 文字設定
        /// </summary>
        public DialogContentTextSetting TextSetting;

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="content">句子</param>
        /// <param name="textSetting">文字設定</param>
        /// <param name="startFrame">句子開始時間</param>
        [JsonConstructor]
        public ContentItem(string content,
            DialogContentTextSetting textSetting,
            int startFrame)
        {
            // TextSetting is kept as a reference, so items built with the same
            // DialogContentTextSetting instance all see any change made to it.
            this.Content = content;
            this.TextSetting = textSetting;
            this.StartFrame = startFrame;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="content">句子</param>
        /// <param name="textSetting">文字設定</param>
        /// <param name="startFrame">句子開始時間</param>
        /// <param name="endFrame">句子結束時間</param>
        public ContentItem(string content,
            DialogContentTextSetting textSetting,
            int startFrame,
            int endFrame)
        {
            // Unlike the JSON constructor, this one gives the item an explicit EndFrame instead of
            // leaving it at -1.
            this.Content = content;
            this.TextSetting = textSetting;
            this.StartFrame = startFrame;
            this.EndFrame = endFrame;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="content">句子</param>
        public ContentItem(string content)
        {
            // Only the text is set here: TextSetting stays null and StartFrame stays 0, so code
            // that reads TextSetting from such an item must handle null.
            this.Content = content;
        }

    }

    /// <summary>
    /// 短句文字字型之設定類別
    /// </summary>
    public class DialogContentTextSetting
    {
        /// <summary>
        /// 字體
        /// </summary>
        [System.ComponentModel.DefaultValue("Microsoft JhengHei UI")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string FontFamily = "Microsoft JhengHei UI";

        /// <summary>
        /// 字體粗細
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(typeof(System.Windows.FontWeight), "Normal")]
        public System.Windows.FontWeight FontWeight = System.Windows.FontWeights.Normal;

        /// <summary>
        /// 字體大小
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(16)]
        public double FontSize = 16;

        /// <summary>
        /// 字體顏色
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Brush), "White")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Brush Foreground = Brushes.White;

        /// <summary>
        /// 字體樣式
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(typeof(System.Windows.FontStyle), "Normal")]
        public System.Windows.FontStyle FontStyle = System.Windows.FontStyles.Normal;

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="fontFamily">文字字型</param>
        /// <param name="fontWeight">文字粗細</param>
        /// <param name="fontSize">文字大小</param>
        /// <param name="foreground">文字顏色</param>
        /// <param name="fontStyle">文字樣式</param>
        [JsonConstructor]
        public DialogContentTextSetting(string fontFamily,
            System.Windows.FontWeight fontWeight,
            double fontSize,
            Brush foreground,
            System.Windows.FontStyle fontStyle)
        {
            // Json.NET calls this constructor, and each field uses DefaultValueHandling.Populate,
            // so a member left out of the JSON is filled from its DefaultValue attribute; for
            // example, an omitted FontSize comes in as 16, not 0.
            this.FontFamily = fontFamily;
            this.FontWeight = fontWeight;
            this.FontSize = fontSize;
            this.Foreground = foreground;
            this.FontStyle = fontStyle;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="fontFamily">文字字型</param>
        /// <param name="fontSize">文字大小</param>
        public DialogContentTextSetting(string fontFamily, double fontSize)
        {
            // Only family and size are replaced; FontWeight, Foreground and FontStyle keep their
            // field initializers of Normal, White and Normal.
            this.FontFamily = fontFamily;
            this.FontSize = fontSize;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        public DialogContentTextSetting()
        {

        }
    }
}
