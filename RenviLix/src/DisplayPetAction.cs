namespace RenviLix
{
    /// <summary>
    /// An action offered by the fast-swap bar; animation_represent is the frame its slot shows
    /// while idle. The parameter names match the properties so the JSON reader can rebuild it.
    /// </summary>
    public class DisplayPetAction
    {
        public DisplayPetAction(AnimationTag_Action action, int animation_represent)
        {
            this.action = action;
            this.animation_represent = animation_represent;
            action_name = action.ToString();
        }

        public AnimationTag_Action action { get; set; }
        public string action_name { get; set; }
        public int animation_represent { get; set; }
    }
}
