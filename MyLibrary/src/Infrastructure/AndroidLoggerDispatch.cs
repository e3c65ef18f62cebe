/*
 * Routes crash and diagnostic reports to diagnostic systems that each carry an on/off flag, adding
 * shared context such as library, DNS servers, current activity and platform to every report.
 * Crashlytics is registered on and Raygun off, so exception reports and user-data updates reach
 * only Crashlytics. Plain log messages go straight to Crashlytics whatever the flags say. DNS data
 * is gathered once at construction and reused for every report.
 */
using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Interfaces.Logger;
using Innovative.MyLibrary.Domain.Interfaces;
using MyLibrary.Infrastructure.Loggers;
using Innovative.MyLibrary.Services;
using Autofac;
using MyLibrary.Managers;
using MyLibrary.Helpers;
using System;
using Plugin.CurrentActivity;

namespace MyLibrary.Infrastructure
{
	public class AndroidLoggerDispatch : ILoggerDispatch
	{
		private readonly AppSettingsManager _settings;
		/// <summary>
		/// Built once, by UpdateDnsData in the constructor, so later network changes do not appear
		/// here.
		/// </summary>
		private string _dnsAddresses = string.Empty;
		private Innovative.MyLibrary.Domain.Interfaces.Logger.ILogger _crashlyticsLogger;

		/// <summary>
		/// A value of true enables the system; UpdateUserData and SendData both skip disabled
		/// entries.
		/// </summary>
		public Dictionary<IDiagnosticSystem, bool> CrashDiagnosticSystems { get; set; }

		public AndroidLoggerDispatch()
		{
			_settings = DependencyContainer.Container.Resolve<AppSettingsManager>();
			UpdateDnsData();

			CrashDiagnosticSystems = new Dictionary<IDiagnosticSystem, bool>();

			_crashlyticsLogger = new CrashlyticsLogger(GetConfiguration(), _settings);
			// The Raygun system is still constructed, so its client setup runs, even though it is
			// registered disabled.
			CrashDiagnosticSystems.Add(new RaygunDiagnosticSystem(GetConfiguration(), _settings), false);
			CrashDiagnosticSystems.Add((IDiagnosticSystem)_crashlyticsLogger, true);
		}

		public void UpdateUserData()
		{
			foreach (var system in CrashDiagnosticSystems)
			{
				if (system.Value == false) continue;

				system.Key?.UpdateUserData(GetConfiguration(), _settings);
			}
		}

		/// <summary>
		/// Two servers A and B give "#1: A|#2: B|". A null result leaves the string empty.
		/// </summary>
		private void UpdateDnsData()
		{
			var dnsAddrArray = GetDnsService.GetDnsServers();
			if (dnsAddrArray == null) return;
			for (int i = 0; i < dnsAddrArray.Length; i++)
			{
				_dnsAddresses = _dnsAddresses.Insert(_dnsAddresses.Length, $"#{i + 1}: {dnsAddrArray[i]}|");
			}
		}

		public void SendException(Exception ex, Dictionary<string, string> extraData = null)
		{
			SendData(ex, Innovative.MyLibrary.Domain.Interfaces.Logger.LogMessageTags.Exception.ToString(), extraData);
		}

		public void SendExceptionAsMessage(Exception ex, Dictionary<string, string> extraData = null)
		{
			SendData(ex, Innovative.MyLibrary.Domain.Interfaces.Logger.LogMessageTags.Message.ToString(), extraData);
		}

		public void SendExceptionAsWarning(Exception ex, Dictionary<string, string> extraData = null)
		{
			SendData(ex, Innovative.MyLibrary.Domain.Interfaces.Logger.LogMessageTags.Warning.ToString(), extraData);
		}

		public void SendExceptionAsError(Exception ex, Dictionary<string, string> extraData = null)
		{
			SendData(ex, Innovative.MyLibrary.Domain.Interfaces.Logger.LogMessageTags.Error.ToString(), extraData);
		}
		public void LogMessage(Innovative.MyLibrary.Domain.Interfaces.Logger.LogLevels priority, Innovative.MyLibrary.Domain.Interfaces.Logger.LogMessageTags tag, string message)
		{
			_crashlyticsLogger.LogMessage(priority, tag, message);
		}

		public void LogMessage(string message)
		{
			_crashlyticsLogger.LogMessage(message);
		}

		/// <summary>
		/// Each enabled system gets its own freshly built dictionary from GetExtraInformation, so
		/// one system changing it cannot affect another.
		/// </summary>
		private void SendData(Exception ex, string severity, Dictionary<string, string> extraData = null)
		{
			foreach (var system in CrashDiagnosticSystems)
			{
				if (system.Value == false) continue;

				system.Key.SendData(ex, severity, GetExtraInformation(extraData));
			}
		}

		/// <summary>
		/// Library id and name are read in separate try blocks, so a failing settings read still
		/// yields an entry that holds the exception message.
		/// </summary>
		private Dictionary<string, string> GetExtraInformation(Dictionary<string, string> extraData = null)
		{
			var additionalData = new Dictionary<string, string>();
			// Add Library id & name"
			try
			{
				additionalData.Add("Library Id", _settings.CurrentLibraryId.ToString());
			}
			catch (Exception e)
			{
				additionalData.Add("Library Id", "EXCEPTION: " + e.Message);
			}

			try
			{
				additionalData.Add("Library Name", _settings.CurrentLibraryName);
			}
			catch (Exception e)
			{
				additionalData.Add("Library Name", "EXCEPTION: " + e.Message);
			}

			// Add DNS servers
			additionalData.Add("DNS servers", _dnsAddresses);

			// Add Current Activity
			var currentActivity = CrossCurrentActivity.Current.Activity;
			additionalData.Add("Current Activity", currentActivity?.GetType().FullName);

			// Add Configuration
			additionalData.Add("Configuration", GetConfiguration());

			additionalData.Add("Platform ", $"Name: {_settings.Platform.PlatformName}; Uri: {_settings.Platform.ApiBaseUri}");

			additionalData.Add("Site category", _settings.SiteCategory.ToString());

			// Caller entries are added with TryAdd, so a key already set above, such as "Library
			// Id", keeps the built-in value and the caller's duplicate is skipped.
			if (extraData != null)
			{
				foreach (var item in extraData)
				{
					additionalData.TryAdd(item.Key, item.Value);
				}
			}

			return additionalData;
		}

		/// <summary>
		/// Dictionary.Add throws if "CallerMethodName" is already present, so call this only once
		/// per dictionary. A null input gets a new dictionary.
		/// </summary>
		public Dictionary<string, string> SetCallerMethodNameToExtraData(Dictionary<string, string> extraData, string callerMethodName)
		{
			if (extraData == null)
			{
				extraData = new Dictionary<string, string>();
			}

			extraData.Add("CallerMethodName", callerMethodName);

			return extraData;
		}

		/// <summary>
		/// Passed as the configuration to each logger; Raygun stores it as the user Identifier.
		/// </summary>
		private string GetConfiguration()
		{
			return "RELEASE";
		}
	}
}
