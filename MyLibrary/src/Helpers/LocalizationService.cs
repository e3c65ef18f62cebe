/*
 * Reports the default locale's language code, such as "en".
 */
using Innovative.MyLibrary.Domain.Interfaces;
using Java.Util;

namespace MyLibrary.Helpers
{
	public class LocalizationService : ILocalization
	{
		public string GetCurrentLocale()
		{
			return Locale.Default.Language;
		}
	}
}
