using System;

namespace RenviLix
{
    public class AnimationFrameChangedEventArgs : EventArgs
    {
        public int FrameIndex { get; set; }
        public int FrameCounter { get; set; }
        public int TotalFrameCount { get; set; }
        public AnimationTag_Action AnimationTag_Action { get; set; }
        public DialogContentItem DialogContentItem { get; set; }
    }

    /// <summary>An item of the customisation editor's tab; played like a DialogContentItem.</summary>
    public class CustomizeAnimationItem_TabItem : DialogContentItem
    {
    }
}
