/*
 * Reports to Firebase Crashlytics by setting the user id and writing log lines. For an exception,
 * it logs every context key and value as a line before recording the exception, so those lines
 * accompany that report. Device orientation, CPU architecture, memory and manufacturer are added
 * when BaseActivity.AppContext is an Activity.
 */
using Android.App;
using Android.OS;
using Firebase.Crashlytics;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Logger;
using Java.Lang;
using MyLibrary.Activities;
using System;
using System.Collections.Generic;

namespace MyLibrary.Infrastructure.Loggers
{
	public class CrashlyticsLogger : Innovative.MyLibrary.Domain.Interfaces.Logger.ILogger, IDiagnosticSystem
	{
		private ISettings _settings;

		public CrashlyticsLogger(string configuration, ISettings settings)
		{
			_settings = settings;

			UpdateUserData(configuration, settings);
		}

		/// <summary>
		/// The configuration argument is not used here; a null username is reported as "Anonymous".
		/// </summary>
		public void UpdateUserData(string configuration, ISettings settings)
		{
			if (settings.Username == null)
			{
				FirebaseCrashlytics.Instance.SetUserId("Anonymous");
				return;
			}

			FirebaseCrashlytics.Instance.SetUserId(settings.Username);
		}

		public void LogMessage(LogLevels priority, LogMessageTags tag, string message)
		{
			// Prefixes the message with the priority's numeric enum value and the tag name,
			// separated by spaces.
			FirebaseCrashlytics.Instance.Log((int)priority + " " + tag + " " + message);
		}

		public void LogMessage(string message)
		{
			FirebaseCrashlytics.Instance.Log(message);
		}

		/// <summary>
		/// extraData must be non-null. It must not contain CurrentVersion, LogLevel or the device
		/// keys that AddExtraData adds, since Dictionary.Add throws on a duplicate key.
		/// </summary>
		public void SendData(System.Exception ex, string severity, Dictionary<string, string> extraData)
		{
			var additionalData = new Dictionary<string, string>
			{
				{ "CurrentVersion", _settings?.CurrentVersion },
				{ "LogLevel", severity }
			};

			foreach (var data in extraData)
			{
				additionalData.Add(data.Key, data.Value);
			}

			AddExtraData(additionalData);

			foreach (var data in additionalData)
			{
				FirebaseCrashlytics.Instance.Log((int)LogLevels.Exception + " " + data.Key + ": " + data.Value);
			}

			FirebaseCrashlytics.Instance.RecordException(Throwable.FromException(ex));
		}

		private void AddExtraData(Dictionary<string, string> additionalData)
		{
			if (!(BaseActivity.AppContext is Activity currentActivity)) return;

			additionalData.Add("CurrentOrientation", currentActivity.Resources.Configuration.Orientation.ToString());

			additionalData.Add("Architecture", JavaSystem.GetProperty("os.arch"));

			AddInfoAboutMemory(currentActivity, additionalData);

			additionalData.Add("DeviceManufacturer", Build.Manufacturer);
		}

		private void AddInfoAboutMemory(Android.Content.Context context, Dictionary<string, string> additionalData)
		{
			// "activity" is the system service name for ActivityManager; the memory totals are in
			// bytes.
			if (!(context.GetSystemService("activity") is ActivityManager activityManager)) return;

			var memInfo = new ActivityManager.MemoryInfo();
			activityManager.GetMemoryInfo(memInfo);

			additionalData.Add("TotalPhysicalMemory", memInfo.TotalMem.ToString());
			additionalData.Add("AvailablePhysicalMemory", memInfo.AvailMem.ToString());
		}
	}
}
