using System.Diagnostics;

namespace SetupLibrary
{
    #region Process
    /// <summary>
    /// Three counters starting at zero; ToString prints them as Close: 0, Kill: 0, Fail: 0.
    /// </summary>
    public class StopResult
    {
        public StopResult()
        {
            Close = 0;
            Kill = 0;
            Fail = 0;
        }
        public int Close { get; set; }
        public int Kill { get; set; }
        public int Fail { get; set; }

        public override string ToString()
        {
            return string.Format("Close: {0}, Kill: {1}, Fail: {2}", Close, Kill, Fail);
        }
    }
    #endregion
}
