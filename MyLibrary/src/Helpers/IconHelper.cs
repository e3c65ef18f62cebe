/*
 * Picks a material-type drawable id from a sub-category name, with a smaller variant for items
 * that are checked out or on hold.
 */
using System;

namespace MyLibrary.Helpers
{
	public class IconHelper
	{
		/// <summary>
		/// Matching is a case-insensitive substring test in a fixed order, so more specific names
		/// must come first. "eAudiobook" becomes "EAUDIOBOOK", fails the earlier checks, and
		/// matches "EAUDIO" before "AUDIO" or "BOOK" are tried. A null or unmatched name gives
		/// null.
		/// </summary>
		public int? GetImageCode(string materialSubCategory, bool isCheckedOutOrOnHold)
		{
			if (materialSubCategory == null) return null;

			var subCategoryName = materialSubCategory.ToUpper();

			if (subCategoryName.Contains("LARGE PRINT"))
			{
				return isCheckedOutOrOnHold ? Resource.Drawable.ic_large_print_small : Resource.Drawable.ic_large_print;
			}

			if (subCategoryName.Contains("EBOOK"))
			{
				return isCheckedOutOrOnHold ? Resource.Drawable.ic_eb_small : Resource.Drawable.ic_eb;
			}

			if (subCategoryName.Contains("EAUDIO"))
			{
				return isCheckedOutOrOnHold ? Resource.Drawable.ic_ea_small : Resource.Drawable.ic_ea;
			}

			if (subCategoryName.Contains("AUDIO"))
			{
				return isCheckedOutOrOnHold ? Resource.Drawable.ic_audio_small : Resource.Drawable.ic_audio;
			}

			if (subCategoryName.Contains("BOOK"))
			{
				return isCheckedOutOrOnHold ? Resource.Drawable.ic_book_small : Resource.Drawable.ic_book;
			}

			return null;
		}
	}
}
