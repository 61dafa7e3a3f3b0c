namespace RenviLix
{
    /// <summary>
    /// One sound of a mini game: AudioName is the key SoundPlay looks up, Path the bare file name
    /// under BaseDir\Sound, SupportPlayers how many copies may play at once.
    /// </summary>
    public class AudioPlayerSetting
    {
        public string AudioName { get; set; }
        public string Path { get; set; }
        public int SupportPlayers { get; set; } = 1;
        public bool isRepeatly { get; set; }
        public double Volume { get; set; } = 1.0;
        public bool isLoadComplete { get; set; }
    }
}
