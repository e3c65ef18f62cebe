/*
 * Shows the account home screen: the holder's name plus counts for checkouts, holds and money
 * owed, each beside a tile that opens a detail screen. OnCreate leaves at once when offline;
 * otherwise it binds the views, sizes tiles and text for phone or tablet, and starts FetchAll on
 * the container-resolved view model. The values then arrive through ViewModel_PropertyChanged,
 * which writes each one on the UI thread and hides its spinner. FetchAll runs again with true on
 * OnRestart, and whenever a detail screen started for a result comes back with Result.Ok.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Android.Util;
using Android.Widget;
using Autofac;
using MyLibrary.Extensions;
using MyLibrary.ViewModels;
using Innovative.MyLibrary.Services;
using ComplexUnitType = Android.Util.ComplexUnitType;
using Result = Android.App.Result;

namespace MyLibrary.Activities
{
    [Activity(Label = "My Account", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]
    public class MyAccountActivity : BaseDrawerItemActivity
    {
        /// <summary>
        /// Resolved from the Autofac container when the activity is constructed, and shared by
        /// OnCreate, the property-change handler and every refetch.
        /// </summary>
        private readonly MyAccountViewModel _viewModel = DependencyContainer.Container.Resolve<MyAccountViewModel>();

        private TextView _accountNameTextView;
        private TextView _checkoutValueTextView;
        private TextView _holdsValueTextView;
        private TextView _owedValueTextView;

        private LinearLayout _checkoutLayout;
        private LinearLayout _holdsLayout;
        private LinearLayout _owedLayout;
        private LinearLayout _profileLayout;

        /// <summary>
        /// Each spinner stays visible until its matching view model property reports a value;
        /// ViewModel_PropertyChanged, or SetAccountHolds for holds, then hides it.
        /// </summary>
        private ProgressBar _checkoutSpinner;
        private ProgressBar _holdSpinner;
        private ProgressBar _finesSpinner;

        protected override int LayoutResource => Resource.Layout.MyAccountHomeLayout;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.my_account);

            base.OnCreate(savedInstanceState);

            // When offline the activity closes before any views are bound or data fetched.
            if (!IsConnected)
            {
                Finish();
                return;
            }

            // Bind views
            _accountNameTextView = FindViewById<TextView>(Resource.Id.myAccountNameTextView);
            _checkoutValueTextView = FindViewById<TextView>(Resource.Id.myAccountCheckoutValueTextView);
            _holdsValueTextView = FindViewById<TextView>(Resource.Id.myAccountHoldsValueTextView);
            _owedValueTextView = FindViewById<TextView>(Resource.Id.myAccountOwedValueTextView);

            _checkoutLayout = FindViewById<LinearLayout>(Resource.Id.myAccountCheckoutLayout);
            _holdsLayout = FindViewById<LinearLayout>(Resource.Id.myAccountHoldsLayout);
            _owedLayout = FindViewById<LinearLayout>(Resource.Id.myAccountOwedLayout);
            _profileLayout = FindViewById<LinearLayout>(Resource.Id.myAccountProfileLayout);

            _checkoutSpinner = FindViewById<ProgressBar>(Resource.Id.myAccountCheckoutProgressBar);
            _holdSpinner = FindViewById<ProgressBar>(Resource.Id.myAccountHoldsProgressBar);
            _finesSpinner = FindViewById<ProgressBar>(Resource.Id.myAccountOwedProgressBar);
            // End Views

            ResizeButtonSizes();

            // Only starts loading; the values reach the screen through PropertyChanged events
            // handled in ViewModel_PropertyChanged, not through this await.
            await _viewModel.FetchAll(false);
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _checkoutLayout.Click += CheckoutLayout_Click;
            _holdsLayout.Click += HoldsLayout_Click;
            _owedLayout.Click += OwedLayout_Click;
            _profileLayout.Click += ProfileLayout_Click;

            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _checkoutLayout.Click -= CheckoutLayout_Click;
            _holdsLayout.Click -= HoldsLayout_Click;
            _owedLayout.Click -= OwedLayout_Click;
            _profileLayout.Click -= ProfileLayout_Click;

            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Scales the four tile icons to a fraction of the screen width and sets the label and
        /// value text sizes. Tablets also get larger sizes, side margins on the outer layout and a
        /// 36 sp name.
        /// </summary>
        private void ResizeButtonSizes()
        {
            // Bind views
            var myAccountCheckoutImageView = FindViewById<ImageView>(Resource.Id.myAccountCheckoutImageView);
            var myAccountHoldsImageView = FindViewById<ImageView>(Resource.Id.myAccountHoldsImageView);
            var myAccountOwedImageView = FindViewById<ImageView>(Resource.Id.myAccountOwedImageView);
            var myAccountProfileImageView = FindViewById<ImageView>(Resource.Id.myAccountProfileImageView);
            // End Views

            float textSize;
            int pixels;
            var displayMetrics = Resources.DisplayMetrics;
            if (IsTablet())
            {
                // Tablet icons take an eighth of the width: 1600 px at density 2 is 800 dp, and
                // 800 / 8 = 100 dp, which is 200 px.
                pixels = (int)Math.Round(Resources.DisplayMetrics.Density * (PixelsToDp(displayMetrics.WidthPixels) / 8f));
                textSize = 21f;

                // Bind view
                var myAccountLinearLayout = FindViewById<LinearLayout>(Resource.Id.myAccountLinearLayout);
                // End View

                var scaledPixelSize = (int)Math.Round(Resources.DisplayMetrics.Density * (PixelsToDp(displayMetrics.WidthPixels) / 20.756757));
                // Side margins use scaledPixelSize from above: on the same 800 dp tablet, 800 /
                // 20.756757 ≈ 38.5 dp, times 2 ≈ 77 px on each side.
                var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                layoutParams.SetMargins(scaledPixelSize, 0, scaledPixelSize, 0);
                myAccountLinearLayout.LayoutParameters = layoutParams;

                // Bind view
                var myAccountNameTextView = FindViewById<TextView>(Resource.Id.myAccountNameTextView);
                // End View

                myAccountNameTextView.SetTextSize(ComplexUnitType.Sp, 36);
            }
            else
            {
                // Phone example: 1080 px wide at density 3 is 360 dp, and 360 / 6.4286 ≈ 56 dp;
                // times 3 that gives 168 px square icons, with 14 sp text.
                pixels = (int)Math.Round(Resources.DisplayMetrics.Density * (PixelsToDp(displayMetrics.WidthPixels) / 6.4286));
                textSize = 14f;
            }

            // New LayoutParams replace whatever the layout file set, so each icon ends up exactly
            // pixels by pixels.
            myAccountCheckoutImageView.LayoutParameters = new LinearLayout.LayoutParams(pixels, pixels);
            myAccountHoldsImageView.LayoutParameters = new LinearLayout.LayoutParams(pixels, pixels);
            myAccountOwedImageView.LayoutParameters = new LinearLayout.LayoutParams(pixels, pixels);
            myAccountProfileImageView.LayoutParameters = new LinearLayout.LayoutParams(pixels, pixels);

            // Bind views
            var myAccountCheckoutTextView = FindViewById<TextView>(Resource.Id.myAccountCheckoutTextView);
            var myAccountHoldsTextView = FindViewById<TextView>(Resource.Id.myAccountHoldsTextView);
            var myAccountOwedTextView = FindViewById<TextView>(Resource.Id.myAccountOwedTextView);
            var myAccountProfileTextView = FindViewById<TextView>(Resource.Id.myAccountProfileTextView);

            var myAccountCheckoutValueTextView = FindViewById<TextView>(Resource.Id.myAccountCheckoutValueTextView);
            var myAccountHoldsValueTextView = FindViewById<TextView>(Resource.Id.myAccountHoldsValueTextView);
            var myAccountOwedValueTextView = FindViewById<TextView>(Resource.Id.myAccountOwedValueTextView);
            // End Views

            myAccountCheckoutTextView.SetTextSize(ComplexUnitType.Sp, textSize);
            myAccountHoldsTextView.SetTextSize(ComplexUnitType.Sp, textSize);
            myAccountOwedTextView.SetTextSize(ComplexUnitType.Sp, textSize);
            myAccountProfileTextView.SetTextSize(ComplexUnitType.Sp, textSize);

            myAccountCheckoutValueTextView.SetTextSize(ComplexUnitType.Sp, textSize);
            myAccountHoldsValueTextView.SetTextSize(ComplexUnitType.Sp, textSize);
            myAccountOwedValueTextView.SetTextSize(ComplexUnitType.Sp, textSize);
        }

        /// <summary>
        /// Handles four property names and ignores all others. Each branch posts to the UI thread
        /// so the views are changed there, whatever thread raised the event.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Profile":
                    RunOnUiThread(() =>
                    {
                        // A missing profile leaves the name text null instead of throwing.
                        _accountNameTextView.Text = _viewModel.Profile?.Name;
                    });
                    break;
                case "Fines":
                    RunOnUiThread(() =>
                    {
                        // Sums every fine's TotalAmount and formats it with "C", the current
                        // culture's currency format. On an en-US device, fines of 2.50 and 1.25
                        // show as $3.75, and an empty list shows $0.00.
                        _owedValueTextView.SetTextAndVisibility(_viewModel.Fines.Sum(f => f.TotalAmount).ToString("C"));
    
                        _finesSpinner.Visibility = ViewStates.Gone;
                    });
                    break;
                case "Checkouts":
                    RunOnUiThread(() =>
                    {
                        _checkoutValueTextView.SetTextAndVisibility(_viewModel.Checkouts.Count().ToString());
    
                        _checkoutSpinner.Visibility = ViewStates.Gone;
                    });
                    break;
                case "Holds":
                    RunOnUiThread(() =>
                    {
                        _holdsValueTextView.SetTextAndVisibility(_viewModel.Holds.Count().ToString());
    
                        _holdSpinner.Visibility = ViewStates.Gone;
                    });
                    break;
            }
        }

        /// <summary>
        /// Divides pixels by the pixels in one dp, which is the display density, then truncates:
        /// 1080 px at density 2.625 is 411.4, returned as 411.
        /// </summary>
        private int PixelsToDp(float value)
        {
            return (int)(value / TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics));
        }

        /// <summary>
        /// Android's inch unit converts with xdpi, so width and height are both divided by the
        /// horizontal density.
        /// </summary>
        private float PixelsToInches(float value)
        {
            return (value / TypedValue.ApplyDimension(ComplexUnitType.In, 1, Resources.DisplayMetrics));
        }

        /// <summary>
        /// Computes the screen diagonal in inches by Pythagoras and treats anything over 6.7 as a
        /// tablet. Example: 1080 × 2340 px at 400 dpi is 2.7 × 5.85 in, a diagonal of about 6.44,
        /// so a phone.
        /// </summary>
        private bool IsTablet()
        {
            var displayMetrics = Resources.DisplayMetrics;

            var inWidth = PixelsToInches(displayMetrics.WidthPixels);
            var inHeight = PixelsToInches(displayMetrics.HeightPixels);

            var inches = Math.Sqrt(Math.Pow(inWidth, 2) + Math.Pow(inHeight, 2));

            return inches > 6.7;
        }

        protected override async void OnRestart()
        {
            base.OnRestart();

            // Refetches with true whenever the activity returns to the foreground after being
            // stopped.
            await _viewModel.FetchAll(true);
        }

        /// <summary>
        /// Refreshes holds alone. ContinueWith runs after FetchAccountHolds completes or faults,
        /// then updates the holds count and spinner on the UI thread.
        /// </summary>
        public async Task SetAccountHolds(bool useCache)
        {
            await _viewModel.FetchAccountHolds(useCache, true).ContinueWith(t =>
            {
                RunOnUiThread(() =>
                {
                    _holdsValueTextView.SetTextAndVisibility(_viewModel.Holds.Count().ToString());
                    _holdSpinner.Visibility = ViewStates.Gone;
                });
            });
        }

        private void ProfileLayout_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MyAccountProfileActivity));
            // The request codes differ, 1 here and 0 for holds and checkouts, but OnActivityResult
            // ignores them; only the result code matters.
            StartActivityForResult(intent, 1);
        }

        private void OwedLayout_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MyAccountOwedActivity));
            // Started without a result, so returning from the owed screen triggers no FetchAll
            // through OnActivityResult.
            StartActivity(intent);
        }

        private void HoldsLayout_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MyAccountHoldsActivity));
            StartActivityForResult(intent, 0);
        }

        private void CheckoutLayout_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MyAccountCheckoutsActivity));
            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// Any Result.Ok refetches with true. MyAccountCheckoutsActivity sets Result.Ok whenever it
        /// is left by back or home, so returning from it always refreshes.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                await _viewModel.FetchAll(true);
            }
        }
    }
}
