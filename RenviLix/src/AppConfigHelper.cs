/*
 * Logs each app-config setting change and debounces saving the config, so a burst of changes
 * produces one save a second after the last change. RegisterDefaultEvent attaches the change
 * handler to a config at most once.
 */
using System;
using System.Timers;

namespace RenviLix
{
	public class AppConfigHelper
	{
		/// <summary>
		/// Logging and scheduling have separate try blocks, so a failed log line, such as one with
		/// a null old or new value, does not stop the save being scheduled. The first change
		/// creates a one-shot 1000 ms timer and each later change restarts it, so changes at 0, 400
		/// and 900 ms save once at about 1900 ms.
		/// </summary>
		public static void OnAppConfigSettingChanged(object sender, ValueChangedEventArgs e)
		{
			try
			{
				Logger.WriteLog(LogType.TRACE_LOG, "Setting changed : {0}, Triggered by : {1}, From {2} to {3}", new object[]
				{
					e.propertyName,
					e.calledFunctionName,
					e.oldValue.ToString(),
					e.newValue.ToString()
				});
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
			try
			{
				if (AppConfigHelper.SaveConfigTimer == null)
				{
					AppConfigHelper.SaveConfigTimer = new Timer(AppConfigHelper.debounceTime);
					AppConfigHelper.SaveConfigTimer.Elapsed += new ElapsedEventHandler(AppConfigHelper.OnSettingChangedEvent);
					AppConfigHelper.SaveConfigTimer.AutoReset = false;
					AppConfigHelper.SaveConfigTimer.Start();
				}
				else
				{
					AppConfigHelper.SaveConfigTimer.Stop();
					AppConfigHelper.SaveConfigTimer.Start();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Runs when the timer elapses, on a thread-pool thread because the timer has no
		/// synchronizing object.
		/// </summary>
		private static void OnSettingChangedEvent(object sender, ElapsedEventArgs e)
		{
			try
			{
				Logger.WriteLog(LogType.TRACE_LOG, "Save the config file");
				JsonHelper.SaveAppConfig(false);
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Removing the handler before adding it leaves exactly one copy, even if it was already
		/// attached.
		/// </summary>
		public static void RegisterDefaultEvent(AppConfig newAppConfig)
		{
			try
			{
				if (newAppConfig.AppConfigSettingChanged == null || AppConfigHelper.isNeedRegisterDefaultEvent(newAppConfig))
				{
					newAppConfig.AppConfigSettingChanged -= new ValueChangedEventHandler(AppConfigHelper.OnAppConfigSettingChanged);
					newAppConfig.AppConfigSettingChanged += new ValueChangedEventHandler(AppConfigHelper.OnAppConfigSettingChanged);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
		}

		/// <summary>
		/// Matches by method name only, so any handler named OnAppConfigSettingChanged counts as
		/// registered.
		/// </summary>
		private static bool isNeedRegisterDefaultEvent(AppConfig appConfig)
		{
			bool result = true;
			try
			{
				foreach (Delegate @delegate in appConfig.AppConfigSettingChanged.GetInvocationList())
				{
					if (@delegate.Method.Name == "OnAppConfigSettingChanged")
					{
						result = false;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
			return result;
		}

		private static Timer SaveConfigTimer;

		private const double debounceTime = 1000.0;
	}
}
