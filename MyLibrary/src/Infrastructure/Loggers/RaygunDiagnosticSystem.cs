/*
 * Reports exceptions to Raygun. Construction attaches the client, crash reporting and Pulse, then
 * sets the user info. SendData sends each exception in the background, tagged with its severity
 * and the app version.
 */
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Logger;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using MyLibrary.Activities;
using System;
using System.Collections.Generic;
using Android.App;

namespace MyLibrary.Infrastructure.Loggers
{
	public class RaygunDiagnosticSystem : IDiagnosticSystem
	{
		private ISettings _settings;

		public RaygunDiagnosticSystem(string configuration, ISettings settings)
		{
			RaygunClient.Attach("YOUR_RAYGUN_API_KEY");
			RaygunClient.Current.AttachCrashReporting();
			// The cast throws unless BaseActivity.AppContext is an Activity at construction time.
			RaygunClient.Current.AttachPulse((Activity)BaseActivity.AppContext);
			_settings = settings;

			UpdateUserData(configuration, settings);
		}

		/// <summary>
		/// A null username gives an anonymous user; in both cases the configuration string becomes
		/// the Identifier.
		/// </summary>
		public void UpdateUserData(string configuration, ISettings settings)
		{
			if (settings.Username == null)
			{
				RaygunClient.Current.UserInfo = new RaygunIdentifierMessage("Anonymous")
				{
					IsAnonymous = true,
					Identifier = configuration
				};
				return;
			}

			RaygunClient.Current.UserInfo = new RaygunIdentifierMessage(settings.Username)
			{
				FirstName = settings.Username,
				IsAnonymous = false,
				Identifier = configuration
			};
		}

		public void SendData(Exception ex, string severity, Dictionary<string, string> extraData)
		{
			RaygunClient.Current.SendInBackground(
				ex,
				new List<string> { severity, _settings.CurrentVersion },
				extraData);
		}
	}
}
