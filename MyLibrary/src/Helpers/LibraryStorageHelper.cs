/*
 * Keeps the current library's details in local storage and settings up to date. A timer started at
 * construction calls RefreshLibrary every interval, and callers may also call it directly. Each
 * successful refresh fetches the library for the stored id, saves it, copies its fields into
 * settings and raises LibraryChanged.
 */
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Services;
using System;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Helpers
{
	public class LibraryStorageHelper : ILibraryStorageHelper
	{
		/// <summary>
		/// In milliseconds: 900000 / 60000 = 15 minutes.
		/// </summary>
		private const double refreshLibraryInterval = 900000d; // 15 minutes
		private ISettings settings;
		private System.Timers.Timer _refreshLibraryTimer;
		private ILibraryService _libraryService;
		private ILibraryStorage _libraryStorage;

		public event EventHandler<Library> LibraryChanged;

		public LibraryStorageHelper()
		{
			settings = DependencyContainer.Container.Resolve<ISettings>();
			_libraryStorage = DependencyContainer.Container.Resolve<ILibraryStorage>();
			_libraryService = DependencyContainer.Container.Resolve<ILibraryService>();

			_refreshLibraryTimer = new System.Timers.Timer(refreshLibraryInterval);
			_refreshLibraryTimer.Elapsed += RefreshLibraryTimerOnElapsed;
			// Elapsed fires on a thread-pool thread, so the refreshes it starts, and the
			// LibraryChanged handlers they raise, run off the UI thread.
			_refreshLibraryTimer.Start();
		}

		public async Task RefreshLibrary()
		{
			var serviceLibrary = await _libraryService.GetLibrary(settings.CurrentLibraryId, false);

			// A null response, or Data that is not a Library, leaves storage and settings
			// untouched and raises no event.
			if (serviceLibrary?.Data is Library library)
			{
				await _libraryStorage.SetLibrary(library);

				settings.CurrentLibraryId = library.Id;
				settings.CurrentLibraryName = library.Name;
				settings.CurrentLibraryBookJacketUrl = library.BookJacketUrl;
				// For each link category the first matching link wins. A missing Website link
				// falls back to SiteUrl; missing Events or Hours links fall back to an empty
				// string.
				settings.CurrentLibrarySiteUrl = library.Links.Find(l => l.LinkCategory == "Website")?.Url ?? library.SiteUrl;
				settings.EventsLibraryUrl = library.Links.Find(l => l.LinkCategory == "Events")?.Url ?? string.Empty;
				settings.HoursAndLocationsLibraryUrl = library.Links.Find(l => l.LinkCategory == "Hours and Locations")?.Url ?? string.Empty;
				settings.CurrentLibraryPatronSearchUrl = library.PatronSearchUrl;
				settings.ShowScannableBarcode = library.ShowScannableBarcode;
				settings.CurrentLibraryBannerUrl = library.LogoUrl;
				settings.LibrarySocialLinks = library.SocialMediaLinks;
				settings.SiteCategory = library.SiteCategory;
				settings.CanChangePasswordInCurrentLibrary = library.CanEditPin;
				settings.CanChangeEmailInCurrentLibrary = library.CanEditEmail;

				LibraryChanged?.Invoke(this, library);
			}
		}

		private async void RefreshLibraryTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
		{
			await RefreshLibrary();
		}
	}
}
