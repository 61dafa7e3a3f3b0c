/*
 * Holds the label and value text for one status window. Every assignment to either property raises
 * PropertyChanged with that property's name, even when the value is unchanged, so bound text
 * refreshes.
 */
using System.ComponentModel;

namespace RenviLix
{
    /// <summary>The name and value pair a SystemStatusUserControl shows.</summary>
    public class SystemStatusUIData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _StatusName;
        public string StatusName
        {
            get { return _StatusName; }
            set { _StatusName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusName))); }
        }

        private string _InfoValue;
        public string InfoValue
        {
            get { return _InfoValue; }
            set { _InfoValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InfoValue))); }
        }
    }
}
