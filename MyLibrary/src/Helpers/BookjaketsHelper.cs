/*
 * Shows a book cover in an image view. An ISBN fills the current library's jacket URL template,
 * and FFImageLoading fetches the result, showing the placeholder drawable while loading and on
 * error. When no URL can be built, the placeholder is loaded directly instead. The synchronous and
 * awaitable pairs follow the same path.
 */
using FFImageLoading;
using FFImageLoading.Views;
using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Validators;
using MyLibrary.Managers;
using Autofac;
using Bitmap = Android.Graphics.Bitmap;
using Plugin.CurrentActivity;
using System;
using System.Threading.Tasks;

namespace MyLibrary.Helpers
{
	public class BookjaketsHelper : IBookjaketsHelper
	{
		/// <summary>
		/// Guards the URL-or-placeholder choice and the scheduling of the load, so concurrent
		/// callers on this instance run those steps one at a time.
		/// </summary>
		private object _placeholderLocker = new object();

		/// <summary>
		/// Exceptions from URL building or scheduling are caught and ignored, so the caller gets no
		/// failure signal. onSuccess runs only when FFImageLoading reports that the URL load
		/// succeeded.
		/// </summary>
		public void LoadBookjaket(string isbn, ImageViewAsync imageView, Action onSuccess)
		{
			try
			{
				var imagePath = GetImageUrl(isbn);

				lock (_placeholderLocker)
				{
					if (string.IsNullOrEmpty(imagePath))
					{
						LoadPlaceholder(imageView);
					}
					else
					{
						ImageService.Instance.LoadUrl(imagePath)
							.LoadingPlaceholder(CrossCurrentActivity.Current.Activity.GetString(Resource.Drawable.bookjakets_placeholder), FFImageLoading.Work.ImageSource.CompiledResource)
							.ErrorPlaceholder(CrossCurrentActivity.Current.Activity.GetString(Resource.Drawable.bookjakets_placeholder), FFImageLoading.Work.ImageSource.CompiledResource)
							.Success(onSuccess)
							.Into(imageView);
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		public async Task LoadBookjaketAsync(string isbn, ImageViewAsync imageView, Action onSuccess)
		{
			try
			{
				var imagePath = GetImageUrl(isbn);

				if (string.IsNullOrEmpty(imagePath))
				{
					await LoadPlaceholderAsync(imageView);
				}
				else
				{
					await ImageService.Instance.LoadUrl(imagePath)
						.LoadingPlaceholder(CrossCurrentActivity.Current.Activity.GetString(Resource.Drawable.bookjakets_placeholder), FFImageLoading.Work.ImageSource.CompiledResource)
						.ErrorPlaceholder(CrossCurrentActivity.Current.Activity.GetString(Resource.Drawable.bookjakets_placeholder), FFImageLoading.Work.ImageSource.CompiledResource)
						.Success(onSuccess)
						.IntoAsync(imageView);
				}
			}
			catch (Exception ex)
			{
			}
		}

		public void LoadPlaceholder(ImageViewAsync imageView)
		{
			var str = CrossCurrentActivity.Current.Activity.GetString(Resource.Drawable.bookjakets_placeholder);

			ImageService.Instance
				.LoadCompiledResource(str)
				.Into(imageView);
		}

		public async Task LoadPlaceholderAsync(ImageViewAsync imageView)
		{
			var str = CrossCurrentActivity.Current.Activity.GetString(Resource.Drawable.bookjakets_placeholder);

			await ImageService.Instance
				.LoadCompiledResource(str)
				.IntoAsync(imageView);
		}

		/// <summary>
		/// A null or empty ISBN gives an empty string, which both loaders take as the cue to show
		/// the placeholder. Otherwise the "%@" token in the template is replaced: a template
		/// "covers/%@.jpg" with image value "X" gives "covers/X.jpg".
		/// </summary>
		private string GetImageUrl(string isbn)
		{
			if (string.IsNullOrEmpty(isbn))
			{
				return string.Empty;
			}

			var settings = DependencyContainer.Container.Resolve<AppSettingsManager>();

			var image = IsbnValidator.GetISBNForImage(isbn);

			return settings.CurrentLibraryBookJacketUrl.Replace("%@", image);
		}
	}
}
