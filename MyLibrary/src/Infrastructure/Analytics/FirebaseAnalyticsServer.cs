/*
 * Sends analytics events to Firebase. Event ids and parameter values pass through the base class's
 * fix-up methods, the parameters go into a Bundle, and the Firebase instance is created lazily
 * from the current activity.
 */
using Android.Gms.Extensions;
using Android.OS;
using Firebase.Analytics;
using Plugin.CurrentActivity;
using System.Collections.Generic;

namespace MyLibrary.Infrastructure.Analytics
{
	public class FirebaseAnalyticsServer : BaseAnalyticsServer
	{
		private FirebaseAnalytics _firebaseAnalytics;

		/// <summary>
		/// Stays null, and is retried on the next access, while no activity exists; LogEvent then
		/// drops the event.
		/// </summary>
		public FirebaseAnalytics FirebaseAnalytics
		{
			get
			{
				if (_firebaseAnalytics != null)
				{
					return _firebaseAnalytics;
				}

				if (CrossCurrentActivity.Current.Activity != null)
				{
					_firebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.Activity);
				}

				return _firebaseAnalytics;
			}
		}

		public override void LogEvent(string eventId, IDictionary<string, string> parameters)
		{
			eventId = FixEventId(eventId);

			var bundle = new Bundle();

			if (parameters != null)
			{
				string parameterValue = string.Empty;
				foreach (var parameter in parameters)
				{
					parameterValue = FixParameterValue(parameter.Value);
					bundle.PutString(parameter.Key, parameterValue);
				}
			}

			FirebaseAnalytics?.LogEvent(eventId, bundle);
		}
	}
}
