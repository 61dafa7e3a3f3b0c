using System.Collections.ObjectModel;

namespace RenviLix
{
    /// <summary>
    /// 自定義UserControl 清單
    /// </summary>
    public class ObjectCollection : ObservableCollection<object>
    {
        /// <summary>
        /// 建構子
        /// </summary>
        public ObjectCollection()
        {

        }
    }
}
