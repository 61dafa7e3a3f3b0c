namespace RenviLix.ManualUpdate
{
    /// <summary>An update package: the path of its zip file.</summary>
    public struct Package
    {
        public string Path;

        public override string ToString()
        {
            return Path;
        }
    }
}
