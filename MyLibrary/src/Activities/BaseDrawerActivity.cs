/*
 * Runs the side navigation drawer shared by the library screens. It finds the drawer's menu rows,
 * sets their visibility from AppSettingsManager and the account view model, and sends each tap to
 * a screen, a web page, a sign-in flow or the library card dialog. OnCreate loads the library and
 * fills the drawer, and OnResume re-applies visibility and refreshes the library name. Both run
 * under one semaphore, so resume work waits for creation to finish. OnSubscribe and OnUnsubscribe
 * attach and detach the same set of click, view-model, library-change and connectivity handlers.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Google.Android.Material.Navigation;

using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Resourses;
using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Validators;

using MyLibrary.Helpers;
using MyLibrary.Managers;
using MyLibrary.ViewModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using Android.Animation;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Net;
using Android.Views.Animations;
using Java.Lang;
using MyLibrary.Enums;

namespace MyLibrary.Activities
{
	/// <summary>
	/// Implements IRefreshLibraryInfo through RefreshLibraryUI. When the layout has no
	/// NavigationView, OnCreate stops early, and every method that checks _navigationView then does
	/// nothing for that layout.
	/// </summary>
	public class BaseDrawerActivity : BaseLibraryActivity, Helpers.LibraryInfo.IRefreshLibraryInfo
	{
		protected DrawerLayout DrawerLayout;
		private NavigationView _navigationView;

		protected ImageButton HomeButton;

		/// <summary>
		/// Matches any character outside the allowed set: hyphen, digits, upper-case letters,
		/// period, dollar, slash, plus, percent and space. A match means the barcode is rejected.
		/// Input is upper-cased before testing, so lower-case letters pass.
		/// </summary>
		private Regex _regex = new Regex("[^-0-9A-Z.$/+% ]");

		/// <summary>
		/// Supplies the library service used by LoadLibraryInfo, and the logout and hold-removal
		/// calls used by the drawer actions.
		/// </summary>
		private readonly DrawerViewModel _drawerViewModel = new DrawerViewModel();

		/// <summary>
		/// Resolved from the container when the activity is constructed. Its Profile drives the
		/// show-card row, and its notification count drives the badge.
		/// </summary>
		private MyAccountViewModel _myAccountViewModel = DependencyContainer.Container.Resolve<MyAccountViewModel>();

		private ILibraryService _libraryService = DependencyContainer.Container.Resolve<ILibraryService>();
		private ISettings _settings = DependencyContainer.Container.Resolve<ISettings>();

		private TextView _notificationsCountView;

		/// <summary>
		/// Horizontal pixel position that the website sub-items start from before they slide back
		/// to x = 0 when the header expands.
		/// </summary>
		private const int xAnim = 1500;

		// Menu buttons
		private LinearLayout _findMenuItem, _showCardMenuItem, _scanBookMenuItem, _searchCatalogMenuItem
			, _socialMediaMenuItem, _myAccountMenuItem, _infoMenuItem, _notificationsMenuItem, _websiteMenuHeader
			, _websiteMenuItem, _eventsMenuItem, _hoursAndLocationsMenuItem, _switchLibraryMenuItem
			, _developerOptionsMenuItem, _signInMenuItem, _signOutMenuItem;

		private ImageView _icon;
		private TextView _libraryNameTextView;
		/// <summary>
		/// Allows one holder at a time. OnCreate and OnResume are async void and can overlap, so
		/// waiting here makes OnResume's ConfigureNavigation run only after OnCreate has found the
		/// menu rows.
		/// </summary>
		private SemaphoreSlim _creationSemaphore = new SemaphoreSlim(1,1);
		private bool _isWebsiteAvailable;
		private bool _isEventsAvailable;
		private bool _isHoursAndLocationsAvailable;
		/// <summary>
		/// Starts collapsed, so the website sub-items stay hidden until the header is first tapped.
		/// </summary>
		private bool _isHeaderCollapsed = true;

		protected override int LayoutResource => Resource.Layout.ActivityLibraryDashboard;

		/// <summary>
		/// The getter parses the badge text, so the view must hold a plain integer. The setter does
		/// nothing while the count view has not yet been found.
		/// </summary>
		protected int NotificationsCount
		{
			get => int.Parse(_notificationsCountView.Text);
			set => _notificationsCountView?.SetText(value.ToString());
		}

		/// <summary>
		/// Marshals to the UI thread because it is also called from the
		/// LibraryStorageHelper.LibraryChanged event. A null library or name leaves the label
		/// unchanged. The name is upper-cased to match the form that CheckLibraryChanged compares
		/// against.
		/// </summary>
		public virtual void RefreshLibraryUI(Library library)
		{
			RunOnUiThread(() =>
			{
				if (_libraryNameTextView != null)
					if (library?.Name != null)
					{
						_libraryNameTextView.Text = library.Name.ToUpper();
					}
			});
		}

		/// <summary>
		/// Check current library changed or not since view was created.
		/// </summary>
		/// <returns>TRUE if library changed, FALSE otherwise.</returns>
		public async Task<bool> CheckLibraryChanged()
		{
			// Before OnCreate has found the label, no change is reported. Both sides are
			// upper-cased, so a label of CENTRAL and a current name of Central count as unchanged.
			// The result is computed without awaiting anything.
			if (_libraryNameTextView == null) return false;
			return !string.Equals(_libraryNameTextView.Text, AppSettingsManager.CurrentLibraryName.ToUpper());
		}

		/// <summary>
		/// Passing true adds the go-to-dashboard extra through GoToActivity. If this activity
		/// already is NotificationsActivity, nothing starts.
		/// </summary>
		public void BeginNotificationsActivity(bool isGoToDashboardOnBack = false)
		{
			GoToActivity<NotificationsActivity>(isGoToDashboardOnBack);
		}

		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Held until the finally block, including on the early return below, so OnResume
			// cannot configure rows that have not been found yet.
			await _creationSemaphore.WaitAsync();
			try
			{
				DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.DrawerLayout);
				HomeButton = FindViewById<ImageButton>(Resource.Id.LibraryMenuHomeButton);

				_navigationView = FindViewById<NavigationView>(Resource.Id.navigation_view);
				// Layouts without the drawer stop here. The row fields stay null, and the null
				// guards elsewhere skip drawer work. The finally block still releases the
				// semaphore.
				if (_navigationView == null) return;

				// Must run before ConfigureNavigation, which reads every row field filled here.
				FindControls();

				// The returned model is not used here, and the label text below comes from
				// AppSettingsManager. An exception from the load leaves this async void method
				// after the semaphore is released.
				await LoadLibraryInfo();
				_libraryNameTextView = _navigationView.FindViewById<TextView>(Resource.Id.LibraryNameTextView);
				_libraryNameTextView.Text = AppSettingsManager.CurrentLibraryName.ToUpper();

				ConfigureNavigation();

				// The profile is fetched only when signed in and not yet loaded. The show-card row
				// is then re-evaluated, because ConfigureNavigation above ran before the patron id
				// was known.
				if (AppSettingsManager.IsAuthenticated && _myAccountViewModel.Profile == null)
				{
					await _myAccountViewModel.FetchAccountProfile(true);
					SetupShowCardButton();
				}
			}
			finally
			{
				_creationSemaphore.Release();
			}

		}

		/// <summary>
		/// Tries GetLibrary up to three times and retries only on RequiresLoginException. Any other
		/// exception propagates on the first attempt. Trace: the counter goes 3 to 2, 2 to 1, then
		/// 1 to 0. After the third login failure the counter is below 1, so that exception is
		/// rethrown.
		/// </summary>
		private async Task<ServiceModel<Library>> LoadLibraryInfo()
		{
			var maxTryCount = 3;
			while (maxTryCount > 0)
			{
				maxTryCount--;
				try
				{
					return await _drawerViewModel.LibraryService
						.GetLibrary(AppSettingsManager.CurrentLibraryId, true);
				}
				catch (RequiresLoginException e)
				{
					if (maxTryCount < 1)
					{
						throw e;
					}
				}
			}
			return await _drawerViewModel.LibraryService.GetLibrary(AppSettingsManager.CurrentLibraryId, true);

		}

		protected override async void OnResume()
		{
			base.OnResume();
			// Same semaphore as OnCreate, so when the two overlap this waits until creation
			// finishes.
			await _creationSemaphore.WaitAsync();
			try
			{
				// Re-applied on every resume, because sign-in state, URLs and the profile can
				// change while another screen is in front.
				ConfigureNavigation();

				// The library is fetched again only when the shown name differs from the current
				// library name. A null model leaves the UI as it is.
				if (await CheckLibraryChanged())
				{
					ServiceModel<Library> serviceModel = await _libraryService.GetLibrary(_settings.CurrentLibraryId, true);
					if (serviceModel != null)
						RefreshLibraryUI(serviceModel.Data);
				}
			}
			finally
			{
				_creationSemaphore.Release();
			}
		}

		/// <summary>
		/// Every handler added here is removed in OnUnsubscribe, so any new handler must be added
		/// on both sides. The _navigationView guard matches the one in OnUnsubscribe, so both
		/// methods skip together.
		/// </summary>
		protected override void OnSubscribe()
		{
			base.OnSubscribe();

			if (_navigationView == null) return;

			HomeButton.Click += HomeButton_Click;

			_showCardMenuItem.Click += MenuItemClicked;
			_scanBookMenuItem.Click += MenuItemClicked;
			_myAccountMenuItem.Click += MenuItemClicked;
			_socialMediaMenuItem.Click += MenuItemClicked;
			_infoMenuItem.Click += MenuItemClicked;
			_notificationsMenuItem.Click += MenuItemClicked;
			_switchLibraryMenuItem.Click += MenuItemClicked;
			_signInMenuItem.Click += MenuItemClicked;
			_signOutMenuItem.Click += MenuItemClicked;

			_findMenuItem.Click += MenuItemClicked;
			_searchCatalogMenuItem.Click += MenuItemClicked;
			_developerOptionsMenuItem.Click += MenuItemClicked;



			_websiteMenuHeader.Click += HeaderClicked;
			_websiteMenuItem.Click += MenuItemClicked;
			_eventsMenuItem.Click += MenuItemClicked;
			_hoursAndLocationsMenuItem.Click += MenuItemClicked;

			_myAccountViewModel.PropertyChanged += MyAccountViewModel_PropertyChanged;
			LibraryStorageHelper.LibraryChanged += LibraryStorageHelperOnLibraryChanged;

			// Syncs the badge when subscribing, because later changes arrive only through
			// PropertyChanged while subscribed.
			NotificationsCount = _myAccountViewModel.NotificationsCount;

			CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
		}

		/// <summary>
		/// All five conditions must hold. The order matters: PatronId is checked for null before it
		/// reaches IsBarcodeMatchToRules, which calls methods on it.
		/// </summary>
		protected bool IsShowBarcodeButtonVisible
		{
			get
			{
				return AppSettingsManager.IsAuthenticated
				       && AppSettingsManager.ShowScannableBarcode
				       && _myAccountViewModel.Profile != null
				       && _myAccountViewModel.Profile.PatronId != null
				       && IsBarcodeMatchToRules(_myAccountViewModel.Profile.PatronId);
			}
		}

		/// <summary>
		/// Valid when, after upper-casing, no character falls outside the allowed set and the
		/// length is at most 16. For example, "ab-123" becomes "AB-123" and passes, "A_1" fails on
		/// the underscore, and a 17-character id fails on length.
		/// </summary>
		protected bool IsBarcodeMatchToRules(string barcode)
		{
			return !_regex.IsMatch(barcode.ToUpperInvariant()) && !(barcode.Length > 16);
		}

		/// <summary>
		/// Each flag is true when its URL is non-empty, and the header shows if any flag is true.
		/// The icon and items are then reset without animation to match _isHeaderCollapsed, so a
		/// resume does not replay the slide-in.
		/// </summary>
		protected void UpdateWebsiteMenuItemState()
		{
			if (_navigationView == null)
			{
				return;
			}

			_isWebsiteAvailable = !string.IsNullOrEmpty(AppSettingsManager.CurrentLibrarySiteUrl);
			_isEventsAvailable = !string.IsNullOrEmpty(AppSettingsManager.EventsLibraryUrl);
			_isHoursAndLocationsAvailable = !string.IsNullOrEmpty(AppSettingsManager.HoursAndLocationsLibraryUrl);
			_websiteMenuHeader.Visibility = _isWebsiteAvailable || _isEventsAvailable ||
			                                _isHoursAndLocationsAvailable
				? ViewStates.Visible
				: ViewStates.Gone;

			HeaderIconCheckState(false);
			HeaderItemsCheckState(false);
		}

		protected override void OnUnsubscribe()
		{
			base.OnUnsubscribe();

			if (_navigationView == null) return;

			HomeButton.Click -= HomeButton_Click;

			_showCardMenuItem.Click -= MenuItemClicked;
			_scanBookMenuItem.Click -= MenuItemClicked;
			_myAccountMenuItem.Click -= MenuItemClicked;
			_socialMediaMenuItem.Click -= MenuItemClicked;
			_infoMenuItem.Click -= MenuItemClicked;
			_notificationsMenuItem.Click -= MenuItemClicked;
			_switchLibraryMenuItem.Click -= MenuItemClicked;
			_signInMenuItem.Click -= MenuItemClicked;
			_signOutMenuItem.Click -= MenuItemClicked;

			_findMenuItem.Click -= MenuItemClicked;
			_searchCatalogMenuItem.Click -= MenuItemClicked;
			_developerOptionsMenuItem.Click -= MenuItemClicked;



			_websiteMenuHeader.Click -= HeaderClicked;
			_websiteMenuItem.Click -= MenuItemClicked;
			_eventsMenuItem.Click -= MenuItemClicked;
			_hoursAndLocationsMenuItem.Click -= MenuItemClicked;

			_myAccountViewModel.PropertyChanged -= MyAccountViewModel_PropertyChanged;
			LibraryStorageHelper.LibraryChanged -= LibraryStorageHelperOnLibraryChanged;

			CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
		}

		/// <summary>
		/// Signed-out users are sent to sign-in with the ShowCard request code. OnActivityResult
		/// shows the card after a successful return.
		/// </summary>
		protected async Task BeginShowCardActivity()
		{
			// Checked first, so an offline user sees the error without a profile fetch or the
			// sign-in screen.
			if (!CrossConnectivity.Current.IsConnected)
			{
				MsgHelper.ShowErrorMessage(GetString(Resource.String.nointernetAvaliable));
				return;
			}

			if (AppSettingsManager.IsAuthenticated)
			{
				if (_myAccountViewModel.Profile == null)
				{
					await _myAccountViewModel.FetchAccountProfile(true);
				}

				// The profile can still be null if the fetch failed. ShowCard then receives null
				// and shows nothing.
				ShowCard(_myAccountViewModel.Profile?.PatronId);
			}
			else
			{
				var intent = new Intent(this, typeof(LibrarySignInActivity));
				intent.PutExtra("ShowSkipButton", false);
				intent.PutExtra("ReturnToSomeScreen", true);
				intent.PutExtra("ReturnToScreen", "LibraryDashboardActivity");
				intent.PutExtra("ReturnValue", "NONE");
				StartActivityForResult(intent, (int)RequestedCodes.ShowCard);
			}
		}

		/// <summary>
		/// On an emulator, the manual-entry screen is started directly, without the go-to-dashboard
		/// extra or the same-screen check. Otherwise the camera screen goes through GoToActivity.
		/// </summary>
		protected void BeginScanBookActivity(bool isGoToDashboardOnBack = false)
		{
			if (AppSettingsManager.IsEmulator)
			{
				StartActivity(typeof(ScanBookManuallyActivity));
				return;
			}

			GoToActivity<ScanBookCameraActivity>(isGoToDashboardOnBack);
		}

		protected void BeginSearchCatalogActivity()
		{
			try
			{
				var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(AppSettingsManager.CurrentLibraryPatronSearchUrl));
				// The SearchCatalog request code lets OnActivityResult return to the dashboard when
				// the browser comes back with a cancelled result. A malformed or unhandled URL lands
				// in the catch block.
				StartActivityForResult(intent, (int)RequestedCodes.SearchCatalog);
			}
			catch
			{
				RunOnUiThread(() =>
				{
					AlertDialog.Builder builder = new AlertDialog.Builder(this);
					builder.SetTitle(GetString(Resource.String.InvalidUri));
					builder.SetMessage(GetString(Resource.String.InvalidUriMessage));
					builder.SetPositiveButton(GetString(Resource.String.ok), (EventHandler<DialogClickEventArgs>)null);

					AlertDialog alertDialog = builder.Create();
					alertDialog.Show();
				});
			}
		}

		protected void BeginSocialMediaActivity(bool isGoToDashboardOnBack = false)
		{
			GoToActivity<SocialMediaListActivity>(isGoToDashboardOnBack);
		}

		/// <summary>
		/// When keyword search is available, FindActivity opens. Otherwise this falls back to
		/// opening the catalog search URL.
		/// </summary>
		protected void BeginFindActivity(bool isGoToDashboardOnBack = false)
		{
			if (AppSettingsManager.IsKeywordSearchAvailable)
			{
				GoToActivity<FindActivity>(isGoToDashboardOnBack);
				return;
			}

			BeginSearchCatalogActivity();
		}

		/// <summary>
		/// Empty or rule-breaking ids are ignored, so a failed profile fetch shows nothing.
		/// Brightness is raised before the dialog and restored both when OK is pressed and when the
		/// dialog is cancelled.
		/// </summary>
		protected void ShowCard(string barcode)
		{
			if (string.IsNullOrEmpty(barcode) || !IsBarcodeMatchToRules(barcode))
				return;

			MaxBrightness();

			View view = LayoutInflater.Inflate(Resource.Layout.LibraryCard, null);

			AlertDialog.Builder alert = new AlertDialog.Builder(this);
			alert.SetOnCancelListener(new ShowCardCancelListener(ResetBrightness));
			alert.SetPositiveButton(GetString(Resource.String.ok), (s, ev) =>
			{
				ResetBrightness();
			});
			alert.SetView(view);

			var libraryCardBarcode = view.FindViewById<ImageView>(Resource.Id.library_card_barcode);

			// Width grows with the id length. A 10-character id gives 10 × 25 + 100 = 350 pixels,
			// drawn 150 pixels high.
			int width = barcode.Length * 25 + 100;

            const int height = 150;

			// Encodes the upper-cased id as CODE_128 at the size computed above.
			ZXing.Mobile.BarcodeWriter writer = new ZXing.Mobile.BarcodeWriter()
			{
				Format = BarcodeFormat.CODE_128,
				Options = new EncodingOptions()
				{
					Height = height,
					Width = width
				}
			};

            var barcodeCardNumber = view.FindViewById<TextView>(Resource.Id.library_card_barcode_number);
            // The printed number comes from PatronCodeParser.Sanitize, while the bars below are
            // encoded from the upper-cased raw id.
            barcodeCardNumber.Text = PatronCodeParser.Sanitize(barcode);

			var barcodeBitmap = writer.Write(barcode.ToUpper());

			// After the 90-degree rotation, the 150-pixel height becomes the displayed width and
			// the computed width becomes the height.
			libraryCardBarcode.SetImageBitmap(ImageHelper.RotateBitmap(barcodeBitmap, 90));

			// The dialog is created and shown on the UI thread, with a white window background
			// behind the card view.
			RunOnUiThread(() =>
			{
				var dialog = alert.Create();

				dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));
				dialog.Show();
			});
		}

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == (int)RequestedCodes.SearchCatalog)
			{
				if (resultCode == Android.App.Result.Canceled)
				{
					GoToDashboard();
				}
			}
			else if (requestCode == (int)RequestedCodes.ShowCard)
			{
				// Ok means the sign-in started for the card succeeded.
				if (resultCode == Android.App.Result.Ok) ShowCard(_myAccountViewModel.Profile?.PatronId);
			}

		}

		/// <summary>
		/// Offline users get an error, and signed-in users go straight to the account screen.
		/// Everyone else gets the sign-in screen with a warning, and ReturnToScreen names the
		/// account screen. The sign-in path uses StartActivity directly, so isGoToDashboardOnBack
		/// has no effect there.
		/// </summary>
		internal void BeginMyAccountActivity(bool isGoToDashboardOnBack = false)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				MsgHelper.ShowErrorMessage(GetString(Resource.String.nointernetAvaliable));
				return;
			}

			if (AppSettingsManager.IsAuthenticated)
			{
				GoToActivity<MyAccountActivity>(isGoToDashboardOnBack);
				return;
			}

			var intent = new Intent(this, typeof(LibrarySignInActivity));
			intent.PutExtra("ShowSkipButton", false);
			intent.PutExtra("WarningMessage", GetString(Resource.String.MyAccountLoginWarning));
			intent.PutExtra("ReturnToSomeScreen", true);
			intent.PutExtra("ReturnToScreen", "MyAccountActivity");
			intent.PutExtra("ReturnValue", "NONE");
			StartActivity(intent);
		}

		/// <summary>
		/// Same flow as BeginMyAccountActivity, with the checkouts screen as both the destination
		/// and the ReturnToScreen value.
		/// </summary>
		internal void BeginCheckoutsActivity(bool isGoToDashboardOnBack = false)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				MsgHelper.ShowErrorMessage(GetString(Resource.String.nointernetAvaliable));
				return;
			}

			if (AppSettingsManager.IsAuthenticated)
			{
				GoToActivity<MyAccountCheckoutsActivity>(isGoToDashboardOnBack);
				return;
			}

			var intent = new Intent(this, typeof(LibrarySignInActivity));
			intent.PutExtra("ShowSkipButton", false);
			intent.PutExtra("WarningMessage", GetString(Resource.String.MyAccountLoginWarning));
			intent.PutExtra("ReturnToSomeScreen", true);
			intent.PutExtra("ReturnToScreen", "MyAccountCheckoutsActivity");
			intent.PutExtra("ReturnValue", "NONE");
			StartActivity(intent);
		}

		

		/// <summary>
		/// Same flow as BeginMyAccountActivity, with the holds screen as both the destination and
		/// the ReturnToScreen value.
		/// </summary>
		internal void BeginHoldsActivity(bool isGoToDashboardOnBack = false)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				MsgHelper.ShowErrorMessage(GetString(Resource.String.nointernetAvaliable));
				return;
			}

			if (AppSettingsManager.IsAuthenticated)
			{
				GoToActivity<MyAccountHoldsActivity>(isGoToDashboardOnBack);
				return;
			}

			var intent = new Intent(this, typeof(LibrarySignInActivity));
			intent.PutExtra("ShowSkipButton", false);
			intent.PutExtra("WarningMessage", GetString(Resource.String.MyAccountLoginWarning));
			intent.PutExtra("ReturnToSomeScreen", true);
			intent.PutExtra("ReturnToScreen", "MyAccountHoldsActivity");
			intent.PutExtra("ReturnValue", "NONE");
			StartActivity(intent);
		}

		/// <summary>
		/// Only changes to Notifications update the badge. It is written on the UI thread because
		/// CheckForNotifications is started with Task.Run in ConnectivityChanged.
		/// </summary>
		private void MyAccountViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_myAccountViewModel.Notifications))
			{
				RunOnUiThread(() => NotificationsCount = _myAccountViewModel.NotificationsCount);
			}
		}

		private void LibraryStorageHelperOnLibraryChanged(object sender, Library library)
		{
			RefreshLibraryUI(library);
		}

		/// <summary>
		/// Acts only when the connection comes back. It starts the account-update and notification
		/// checks as background tasks without awaiting them, and resolves the view model from the
		/// container each time.
		/// </summary>
		private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			if (e.IsConnected)
			{
				Task.Run(() => DependencyContainer.Container.Resolve<MyAccountViewModel>().CheckForMyAccountUpdates());
				Task.Run(() => DependencyContainer.Container.Resolve<MyAccountViewModel>().CheckForNotifications(true));
			}
		}

		/// <summary>
		/// The flag is toggled first, because both state methods read it to decide the new look.
		/// </summary>
		private void HeaderClicked(object sender, EventArgs e)
		{
			_isHeaderCollapsed = !_isHeaderCollapsed;
			HeaderIconCheckState();
			HeaderItemsCheckState();
		}

		/// <summary>
		/// Collapsing hides all three items at once. Expanding moves each item to x = 1500 and
		/// slides it back to 0, staggered by index. An item whose URL is empty stays Gone even when
		/// expanded.
		/// </summary>
		private void HeaderItemsCheckState(bool animate = true)
		{
			if (_isHeaderCollapsed)
			{
				_websiteMenuItem.Visibility = ViewStates.Gone;
				_eventsMenuItem.Visibility = ViewStates.Gone;
				_hoursAndLocationsMenuItem.Visibility = ViewStates.Gone;
			}
			else
			{
				if (animate)
				{
					_websiteMenuItem.SetX(xAnim);
					_eventsMenuItem.SetX(xAnim);
					_hoursAndLocationsMenuItem.SetX(xAnim);
					AnimateNavItemObject(_websiteMenuItem, 0);
					AnimateNavItemObject(_eventsMenuItem, 1);
					AnimateNavItemObject(_hoursAndLocationsMenuItem, 2);
				}

				_websiteMenuItem.Visibility = _isWebsiteAvailable ? ViewStates.Visible : ViewStates.Gone;
				_eventsMenuItem.Visibility = _isEventsAvailable ? ViewStates.Visible : ViewStates.Gone;
				_hoursAndLocationsMenuItem.Visibility = _isHoursAndLocationsAvailable
					? ViewStates.Visible
					: ViewStates.Gone;
			}
		}

		/// <summary>
		/// Slides the view from x = 1500 to 0 over 200 ms after a delay of 100 ms × index. Items 0,
		/// 1 and 2 therefore start at 0, 100 and 200 ms.
		/// </summary>
		private void AnimateNavItemObject(View view, int index)
		{
			var eleCollapse = ObjectAnimator.OfFloat(view, "x", xAnim, 0);
			eleCollapse.SetDuration(200);

			eleCollapse.StartDelay = 100 * index;

			eleCollapse.Start();
		}

		/// <summary>
		/// The arrow rests at -90 degrees when collapsed and at 0 when expanded. With animation, it
		/// turns from the other state's angle to this one over 200 ms; without animation, it snaps
		/// to the final angle. The icon view is looked up once and cached.
		/// </summary>
		private void HeaderIconCheckState(bool animate = true)
		{
			if (_icon == null)
			{
				_icon = _websiteMenuHeader.FindViewById<ImageView>(Resource.Id.IconHeaderArrowID);
			}

			float iconRotationCollapse;
			float iconRotationExpand;

			if (_isHeaderCollapsed)
			{
				iconRotationCollapse = 0;
				iconRotationExpand = -90;
			}
			else
			{
				iconRotationCollapse = -90;
				iconRotationExpand = 0;
			}

			if (animate)
			{
				var eleCollapse = ObjectAnimator.OfFloat(_icon, "rotation", iconRotationCollapse, iconRotationExpand);
				eleCollapse.SetDuration(200);
				eleCollapse.SetInterpolator(new AccelerateDecelerateInterpolator());

				eleCollapse.Start();
			}
			else
			{
				_icon.Rotation = iconRotationExpand;
			}
		}

		/// <summary>
		/// Each row goes through NavigationMenuManager.SetupNavItem before it is stored. The badge
		/// text view sits inside the notifications row, so it is looked up right after that row.
		/// </summary>
		private void FindControls()
		{
			_findMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemFind), this);
			_scanBookMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemScanABook), this);
			_searchCatalogMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSearchTheLibrary), this);
			_socialMediaMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSocialMedia), this);
			_myAccountMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemMyAccount), this);
			_showCardMenuItem =
				NavigationMenuManager.SetupNavItem<LinearLayout>(
					_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemShowCard), this);
			_infoMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemInfo), this);
			_notificationsMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemNotifications), this);
			_notificationsCountView = _notificationsMenuItem.FindViewById<TextView>(Resource.Id.ItemActionItemsCountTextView);
			_developerOptionsMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemDeveloper), this);


			_websiteMenuHeader = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerWebsiteHeader),
				this);
			_websiteMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemWebsite),
				this);
			_eventsMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemEvents),
				this);
			_hoursAndLocationsMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemHoursAndLocations), this);


			_switchLibraryMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSwitchLibrary), this);
			_signInMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSignIn), this);
			_signOutMenuItem = NavigationMenuManager.SetupNavItem<LinearLayout>(
				_navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSignOut), this);
		}

		/// <summary>
		/// Hides the developer row on every ConfigureNavigation call.
		/// </summary>
		private void SetupDeveloperOptionsButton()
		{
			_developerOptionsMenuItem.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Exactly one of the sign-in and sign-out rows is visible, chosen by
		/// AppSettingsManager.IsAuthenticated.
		/// </summary>
		private void SetupMenuSignInButton()
		{
			var singInButton = _navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSignIn);
			var singOutButton = _navigationView.FindViewById<LinearLayout>(Resource.Id.DrawerListItemSignOut);

			if (AppSettingsManager.IsAuthenticated)
			{
				singInButton.Visibility = ViewStates.Gone;
				singOutButton.Visibility = ViewStates.Visible;
			}
			else
			{
				singOutButton.Visibility = ViewStates.Gone;
				singInButton.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Analytics is sent only when the screen has a name; a screen named Dashboard, for
		/// example, gives the label [Dashboard].[button].[Menu_icon]. The keyboard is hidden before
		/// the drawer opens from the End edge.
		/// </summary>
		protected virtual void HomeButton_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(GetAnalyticsScreenName()))
			{
				SendAnalytics("ML_ACTION",
					string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", "Menu_icon"), "source");
			}

			HideSoftKeyboard(HomeButton);
			DrawerLayout?.OpenDrawer(GravityCompat.End);
		}

		/// <summary>
		/// Sets every row's visibility from the current state. It is called from OnCreate and from
		/// each OnResume, and does nothing without a drawer.
		/// </summary>
		private void ConfigureNavigation()
		{
			if (_navigationView == null) return;

			UpdateWebsiteMenuItemState();

			_searchCatalogMenuItem.Visibility = AppSettingsManager.IsKeywordSearchAvailable
				? ViewStates.Visible
				: ViewStates.Gone;

			SetupDeveloperOptionsButton();
			SetupMenuSignInButton();

			SetupShowCardButton();
		}

		private void SetupShowCardButton()
		{
			_showCardMenuItem.Visibility = IsShowBarcodeButtonVisible ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Logs the tapped row's label, picks the action from the row's view id, then closes the
		/// drawer. The drawer closes only after awaited actions finish. It also closes when the
		/// sender is not a LinearLayout or the id matches no case.
		/// </summary>
		private async void MenuItemClicked(object sender, EventArgs e)
		{
			LinearLayout button = sender as LinearLayout;

			if (button != null)
			{
				var txtView = button.FindViewById<TextView>(Resource.Id.TextViewDrawerName);
				if (txtView != null)
				{
					SendAnalytics("ML_SIDE_MENU", txtView.Text, "name");
				}
			}

			switch (button?.Id)
			{
				case Resource.Id.DrawerListItemShowCard:
					await BeginShowCardActivity();
					break;
				case Resource.Id.DrawerListItemScanABook:
					BeginScanBookActivity(true);
					break;
				case Resource.Id.DrawerListItemMyAccount:
					BeginMyAccountActivity(true);
					break;
				case Resource.Id.DrawerListItemSearchTheLibrary:
					BeginSearchCatalogActivity();
					break;
				case Resource.Id.DrawerListItemSocialMedia:
					BeginSocialMediaActivity(true);
					break;
				case Resource.Id.DrawerListItemInfo:
					BeginInfoActivity(true);
					break;
				case Resource.Id.DrawerListItemNotifications:
					BeginNotificationsActivity(true);
					break;
				case Resource.Id.DrawerListItemWebsite:
					BeginLibraryWebsiteActivity(true);
					break;
				case Resource.Id.DrawerListItemEvents:
					BeginEventsActivity(true);
					break;
				case Resource.Id.DrawerListItemHoursAndLocations:
					BeginHoursAndLocationsActivity(true);
					break;
				case Resource.Id.DrawerListItemSwitchLibrary:
					await BeginSwitchLibraryActivity(true);
					break;
				case Resource.Id.DrawerListItemDeveloper:
					BeginDeveloperOptionsActivity();
					break;
				case Resource.Id.DrawerListItemSignOut:
					BeginSignOutConfirmation();
					break;
				case Resource.Id.DrawerListItemSignIn:
					BeginSignInActivity(true);
					break;
				case Resource.Id.DrawerListItemFind:
					BeginFindActivity(true);
					break;
			}

			DrawerLayout.CloseDrawers();

		}

		private void BeginInfoActivity(bool isGoToDashboardOnBack = false)
		{
			// From the info sub-pages, this only closes the current screen instead of starting
			// another InfoActivity.
			if (this is InfoLicensesActivity || this is InfoFaqActivity || this is WebPageActivity)
			{
				Finish();
				return;
			}

			GoToActivity<InfoActivity>(isGoToDashboardOnBack);
		}

		/// <summary>
		/// Does nothing when the URL is null, empty or whitespace. The intent carries the title and
		/// URL and is handed to GoToActivity, which adds only the dashboard extra.
		/// </summary>
		private void BeginLibraryWebsiteActivity(bool isGoToDashboardOnBack = false)
		{
			var url = AppSettingsManager.CurrentLibrarySiteUrl;

			if (!string.IsNullOrWhiteSpace(url))
			{
				Intent intent = new Intent(this, typeof(WebPageActivity));
				intent.PutExtra("Title", GetString(Resource.String.info_about_library_website));
				intent.PutExtra("Url", url);
				GoToActivity<WebPageActivity>(isGoToDashboardOnBack, intent);
			}
		}

		/// <summary>
		/// Same pattern as BeginLibraryWebsiteActivity, using the events URL and title.
		/// </summary>
		private void BeginEventsActivity(bool isGoToDashboardOnBack = false)
		{
			var url = AppSettingsManager.EventsLibraryUrl;

			if (!string.IsNullOrWhiteSpace(url))
			{
				Intent intent = new Intent(this, typeof(WebPageActivity));
				intent.PutExtra("Title", GetString(Resource.String.info_events_title));
				intent.PutExtra("Url", url);
				GoToActivity<WebPageActivity>(isGoToDashboardOnBack, intent);
			}
		}

		/// <summary>
		/// Same pattern as BeginLibraryWebsiteActivity, using the hours-and-locations URL and
		/// title.
		/// </summary>
		private void BeginHoursAndLocationsActivity(bool isGoToDashboardOnBack = false)
		{
			var url = AppSettingsManager.HoursAndLocationsLibraryUrl;

			if (!string.IsNullOrWhiteSpace(url))
			{
				Intent intent = new Intent(this, typeof(WebPageActivity));
				intent.PutExtra("Title", GetString(Resource.String.info_hours_and_locations_title));
				intent.PutExtra("Url", url);
				GoToActivity<WebPageActivity>(isGoToDashboardOnBack, intent);
			}
		}

		/// <summary>
		/// Returns silently when offline, unlike the account actions, which show an error.
		/// Ephemeral holds are removed before the library search opens, and the FromView extra
		/// marks the drawer as the source.
		/// </summary>
		private async Task BeginSwitchLibraryActivity(bool isGoToDashboardOnBack = false)
		{
			if (!IsConnected)
			{
				return;
			}

			await _drawerViewModel.RemoveEphemeralHolds();

			Intent intent = new Intent(this, typeof(LibrarySearchActivity));
			intent.PutExtra("FromView", "MenuView_Drawer");

			GoToActivity<LibrarySearchActivity>(isGoToDashboardOnBack, intent);
		}

		private void BeginDeveloperOptionsActivity()
		{
			GoToActivity<DeveloperOptionsActivity>(true);
		}

		/// <summary>
		/// The callback acts only when confirm is true. It resets AlreadyShownMyAccountMessages on
		/// the container's view model before signing out.
		/// </summary>
		private void BeginSignOutConfirmation()
		{
			MsgHelper.ShowNotification(
				GetString(Resource.String.sign_out_confirm_message),
				string.Empty,
				GetString(Resource.String.no),
				GetString(Resource.String.yes),
				async (bool confirm) =>
				{
					if (confirm)
					{
						DependencyContainer.Container.Resolve<MyAccountViewModel>().AlreadyShownMyAccountMessages = false;
						await SignOut();
					}
				});
		}

		/// <summary>
		/// Passes the current library id and name so that sign-in targets that library.
		/// </summary>
		private void BeginSignInActivity(bool isGoToDashboardOnBack = false)
		{
			if (!IsConnected)
			{
				MsgHelper.ShowErrorMessage(GetString(Resource.String.nointernetAvaliable));
				return;
			}
			
			var intent = new Intent(this, typeof(LibrarySignInActivity));
			intent.PutExtra("SelectedLibraryId", AppSettingsManager.CurrentLibraryId);
			intent.PutExtra("SelectedLibraryName", AppSettingsManager.CurrentLibraryName);
			intent.PutExtra("ShowSkipButton", false);
			GoToActivity<LibrarySignInActivity>(isGoToDashboardOnBack, intent);
		}

		/// <summary>
		/// Logs out, then starts a new dashboard with NewTask and ClearTask. This clears the task's
		/// back stack, so no earlier screen remains behind it.
		/// </summary>
		private async Task SignOut()
		{
			await _drawerViewModel.Logout();

			var intent = new Intent(this, typeof(LibraryDashboardActivity));

			intent.PutExtra("ShowSignOutConfirmation", true);
			intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

			StartActivity(intent);
		}

		/// <summary>
		/// Copies the window attributes, sets brightness to full (1), and assigns them back so the
		/// window picks up the change.
		/// </summary>
		private void MaxBrightness()
		{
			var attributes = new WindowManagerLayoutParams();
			attributes.CopyFrom(Window.Attributes);

			attributes.ScreenBrightness = 1f;
			Window.Attributes = attributes;
		}

		/// <summary>
		/// -1 removes the brightness override, so the screen goes back to the user's own brightness
		/// setting.
		/// </summary>
		private void ResetBrightness()
		{
			var attributes = new WindowManagerLayoutParams();
			attributes.CopyFrom(Window.Attributes);

			attributes.ScreenBrightness = -1f;
			Window.Attributes = attributes;
		}

		/// <summary>
		/// Skips the start when this activity already is TActivity, so tapping the current screen's
		/// row does nothing. WebPageActivity is exempt, so one web page can open another. A
		/// caller-supplied intent keeps its extras, and the dashboard extra is added under
		/// IsGoToDashboardKey only when requested.
		/// </summary>
		private void GoToActivity<TActivity>(bool isGoToDashboardOnBack, Intent intent = null)
			where TActivity : Activity
		{
			if (this is TActivity && !(this is WebPageActivity))
			{
				return;
			}

			intent = intent ?? new Intent(this, typeof(TActivity));

			if (isGoToDashboardOnBack)
			{
				intent.PutExtra(Innovative.MyLibrary.Domain.Resourses.Consts.Strings.IsGoToDashboardKey, true);
			}

			StartActivity(intent);
		}
	}
}
