using Newtonsoft.Json;

namespace RenviLix
{
    /// <summary>
    /// 數據中心設定
    /// </summary>
    public class DataCollectionConfig
    {
        /// <summary>
        /// 發送數據的週期
        /// </summary>
        public int Period;

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="period">發送週期</param>
        [JsonConstructor]
        public DataCollectionConfig(int period)
        {
            // A JSON file without a period leaves Period at 0, as the parameterless constructor
            // does.
            this.Period = period;
        }

        /// <summary>
        /// 建構子
        /// </summary>
        public DataCollectionConfig()
        {

        }
    }
}
