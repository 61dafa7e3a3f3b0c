using System;
using System.Threading;
using DataCollectionService;
using Newtonsoft.Json;

namespace RenviLix.Helper
{
    /// <summary>
    /// Sends a usage record to the collection service at most once per Period (seconds, from
    /// Data\DCConfig.json). A missing file or a Period of 0 sends nothing.
    /// </summary>
    public class DataCollectionHelper
    {
        private readonly int period = JsonHelper.LoadDataCollectionConfig().Period;
        private Timer timer;

        /// <summary>Unix time in seconds.</summary>
        public static long GetCurrentTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>Sends once if a period has passed since the last upload.</summary>
        public void Startup()
        {
            try
            {
                if (period > 0 && GetCurrentTime() - CollectionService.LastUpload(AppInfo.AppName) >= period)
                {
                    CollectionService.Upload(AppInfo.AppName, JsonConvert.SerializeObject(new { App = AppInfo.AppName, Time = GetCurrentTime() }));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>Checks now and then once per period while the app runs.</summary>
        public void Initial()
        {
            try
            {
                if (period > 0)
                {
                    timer = new Timer(_ => Startup(), null, 0, period * 1000L);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void Uninitial()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
