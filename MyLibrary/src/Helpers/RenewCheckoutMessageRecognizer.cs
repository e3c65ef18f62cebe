/*
 * Maps a renew or checkout override token to a localized error message. "50", "51" and "52" each
 * have one; any other value, null included, gives an empty string.
 */
using Android.App;

namespace MyLibrary.Helpers
{
	public static class RenewCheckoutMessageRecognizer
	{
		public static string GetMessage(string overrideToken)
		{
			switch (overrideToken)
			{
				case "50":
					return Application.Context.GetString(Resource.String.checkout_full_hold_shelf_error_message);
				case "51":
					return Application.Context.GetString(Resource.String.checkout_max_loans_error_message);
				case "52":
					return Application.Context.GetString(Resource.String.checkout_blocks_error_message);
				default:
					return string.Empty;
			}
		}
	}
}
