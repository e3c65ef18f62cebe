/*
 * Shows a dialog for choosing a hold's activation date, with a preview of the hold, and reports
 * the choice and the picked date through DialogClosed. The freeze flag from the constructor sets
 * the title, whether the earliest pickable date is tomorrow or today, and which OK result is
 * reported. OnCreateView calls SetupView, which wires the views, limits the date picker and fills
 * the preview through SetBookView. Button clicks record a result and dismiss. OnDismiss then
 * raises DialogClosed with that result and the picker's date, so every way of closing ends in one
 * event.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Model.Services;
using static Innovative.MyLibrary.Domain.Resourses.Consts;
using MyLibrary.Activities;
using MyLibrary.Helpers;
using MyLibrary.Managers;
using Plugin.CurrentActivity;
using FFImageLoading;
using MyLibrary.Extensions;
using FFImageLoading.Views;
using System.Threading.Tasks;
using Innovative.MyLibrary.Services;
using MyLibrary.ViewModels;

namespace MyLibrary.Fragments
{
    /// <summary>
    /// ActivationDate is filled from the picker on every close, so it holds a value even when
    /// ActionResult is Cancel.
    /// </summary>
    public class HoldActionsDateDialogEventArgs
    {
        public HoldActivationDateDialotResult ActionResult { get; set; }
        public DateTime? ActivationDate { get; set; }
    }

    public class HoldActionsDateDialogFragment : DialogFragment
    {
        HoldActivationDateDialotResult _actionResult;
        private Button _okButton;
        private Button _dismissButton;
		private EditText _dateTextView;
		private DatePicker _datePicker;
        private readonly AppSettingsManager _settings;
        /// <summary>
        /// Resolved from the dependency container by the field initializer, before the constructor
        /// body runs.
        /// </summary>
        readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();
        private View _bookView;
        private readonly MyAccountHoldsViewModel _viewModel = new MyAccountHoldsViewModel();
        private Hold _hold;
        /// <summary>
        /// True when the dialog is for freezing a hold; SetupView and OkButtonOnClick read it.
        /// </summary>
        private bool _freeze;
        private TextView _title;
        public event EventHandler<HoldActionsDateDialogEventArgs> DialogClosed;

	    public HoldActionsDateDialogFragment(Hold hold, bool freeze)
        {
            _hold = hold;
            _freeze = freeze;
            _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();
            // Cancel is the default, so a dismissal by back press or outside tap, which sets no
            // result, is reported as Cancel.
            _actionResult = HoldActivationDateDialotResult.Cancel;
        }

        /// <summary>
        /// Counts as this kind when Isbn is null or empty and Record contains an at sign; for
        /// example, empty Isbn with Record "123@abc" gives true, and any non-empty Isbn gives
        /// false.
        /// </summary>
        private bool IsInnReach(Hold hold)
        {
            return string.IsNullOrEmpty(hold.Isbn) && hold.Record.Contains("@");
        }

        private void SetBookView(View view)
        {
            var context = CrossCurrentActivity.Current.AppContext;
            var title = view.FindViewById<TextView>(Resource.Id.bookItemTitle);
            var author = view.FindViewById<TextView>(Resource.Id.bookItemAuthor);
            var status = view.FindViewById<TextView>(Resource.Id.bookItemStatus);
            var level = view.FindViewById<TextView>(Resource.Id.queueLength);
            var pickup = view.FindViewById<TextView>(Resource.Id.bookItemPickuplocation);
            var holdImageView = view.FindViewById<ImageViewAsync>(Resource.Id.bookThumbNailImageView);
            var frozenButton = view.FindViewById<Button>(Resource.Id.frozenButton);
            var holdReadyImageView = view.FindViewById<ImageView>(Resource.Id.holdReadyImageView);
            var holdThumbnailReadyImageView = view.FindViewById<TextView>(Resource.Id.holdThumbnailReadyImageView);
            var eBookIndicatorImageView = view.FindViewById<ImageView>(Resource.Id.eBookIndicatorImageView);
            var eBookLayout = view.FindViewById<LinearLayout>(Resource.Id.eBookLayout);

            // All views are found before this check, so a null hold returns here and leaves every
            // preview view as the layout defines it.
            if (_hold == null)
                return;

            title.SetTextAndVisibility(_hold.Title);
            author.SetTextAndVisibility(_hold.Author);
            // Physical items show status, queue position, pickup location and a ready marker;
            // e-books instead show their position and a vendor badge.
            if (!_hold.IsEBook)
            {
                if (HoldStatus.ReadyForPickup(_hold.Status.Code))
                {
                    holdReadyImageView.Visibility = ViewStates.Visible;
                    holdReadyImageView.SetImageResource(Resource.Drawable.hold_ready);
                }
                else
                {
                    holdReadyImageView.Visibility = ViewStates.Gone;
                }
                if (_hold.IsEphemeral)
                {
                    level.Visibility = ViewStates.Gone;
                }
                // The localized status name, with the frozen label appended after a space when the
                // hold is frozen.
                status.Text = GetLocalizedNameForHold(_hold, context) + (_hold.Frozen ? " " + context.GetString(Resource.String.frozen) : string.Empty);
                // The frozen activation date is shown only when an activation date exists and the
                // hold is frozen; every other case shows the order placed date.
                if (string.IsNullOrEmpty(_hold.ActivationDate))
                {
                    holdThumbnailReadyImageView.Text = string.Format(context.GetString(Resource.String.orderplaceddate), _hold.HoldDate);
                }
                else
                {
                    holdThumbnailReadyImageView.Text = _hold.Frozen ? string.Format(context.GetString(Resource.String.frozen_activation_date), _hold.ActivationDate) : string.Format(context.GetString(Resource.String.orderplaceddate), _hold.HoldDate);
                }

                status.Visibility = ViewStates.Visible;
                // Priority and PriorityQueueLength fill the format's two placeholders in that
                // order; for ephemeral holds this line was already hidden above.
                level.Text = string.Format(context.GetString(Resource.String.book_item_level), _hold.Priority, _hold.PriorityQueueLength);
                pickup.Text = string.Format(context.GetString(Resource.String.book_item_pickup), _hold.PickupLocation.Name);
                pickup.Visibility = ViewStates.Visible;
                eBookLayout.Visibility = ViewStates.Gone;
                eBookIndicatorImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                eBookLayout.Visibility = ViewStates.Visible;
                level.Text = string.Format(context.GetString(Resource.String.book_item_eBook_level), _hold.Position);
                status.Visibility = ViewStates.Gone;
                holdReadyImageView.Visibility = ViewStates.Gone;
                pickup.Visibility = ViewStates.Gone;

                // Two vendor literals get their own badge image; any other vendor, null included,
                // hides the badge.
                switch (_hold.VendorName)
                {
                    case "OVERDRIVE":
                        eBookIndicatorImageView.SetImageResource(Resource.Drawable.hold_from_overdrive);
                        eBookIndicatorImageView.Visibility = ViewStates.Visible;
                        break;
                    case "_3M":
                        eBookIndicatorImageView.SetImageResource(Resource.Drawable.hold_from_3m);
                        eBookIndicatorImageView.Visibility = ViewStates.Visible;
                        break;
                    default:
                        eBookIndicatorImageView.Visibility = ViewStates.Gone;
                        break;
                }
            }

            // Hidden for every hold, physical or e-book.
            frozenButton.Visibility = ViewStates.Gone;

            var settings = DependencyContainer.Container.Resolve<AppSettingsManager>();

            // These holds get a fixed bundled image. Other holds fetch a cover only when the
            // library has a jacket URL configured. When neither applies, nothing is loaded into
            // the thumbnail.
            if (IsInnReach(_hold))
            {
                Task.Run(async () => await ImageService.Instance.LoadCompiledResource(context.GetString(Resource.Drawable.inn_reach)).IntoAsync(holdImageView));
            }
            else if(!string.IsNullOrWhiteSpace(settings.CurrentLibraryBookJacketUrl)) {
                // Without an ISBN no cover can be looked up, so the placeholder is shown and the
                // method ends.
                if (string.IsNullOrWhiteSpace(_hold.Isbn))
                {
                    _bookjaketsHelper.LoadPlaceholder(holdImageView);
                    return;
                }

                // The cover loads in a Task.Run task, so SetBookView returns without waiting; any
                // exception from the load is caught and dropped.
                Task.Run(async () =>
                {
                    try
                    {
                        await _bookjaketsHelper.LoadBookjaketAsync(_hold.Isbn, holdImageView, () =>
                        {
                            // After loading, an image 10 pixels or smaller in either dimension,
                            // such as 1 by 1, counts as no cover and is replaced with the
                            // placeholder.
                            var width = holdImageView.Drawable.IntrinsicWidth;
                            var heigth = holdImageView.Drawable.IntrinsicHeight;
                            if (heigth <= 10 || width <= 10)
                                _bookjaketsHelper.LoadPlaceholder(holdImageView);
                        });
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Maps five status codes to localized strings; any other code falls back to the hold's own
        /// Status.Name.
        /// </summary>
        private string GetLocalizedNameForHold(Hold hold, Android.Content.Context context)
        {
            switch (hold.Status.Code)
            {
                case "0":
                    return context.Resources.GetString(Resource.String.book_item_status_in_transit);
                case "b":
                    return context.Resources.GetString(Resource.String.book_item_status_suspended);
                case "i":
                    return context.Resources.GetString(Resource.String.book_item_status_ready_for_handout_counter_item);
                case "j":
                    return context.Resources.GetString(Resource.String.book_item_status_ready_for_handout_onsite_item);
                case "t":
                    return context.Resources.GetString(Resource.String.book_item_status_ready_for_handout_transit_item_counter);
                default:
                    return hold.Status.Name;
            }
        }

	    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	    {
		    var view = inflater.Inflate(Resource.Layout.hold_acitons_date_dialog, container, false);
		    Dialog.RequestWindowFeature((int) WindowFeatures.NoTitle);
		    Dialog.SetCancelable(true);
		    Dialog.SetCanceledOnTouchOutside(true);

		    SetupView(view);

		    return view;
	    }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // Reads _datePicker, which SetupView assigns during OnCreateView.
            DialogClosed?.Invoke(this, new HoldActionsDateDialogEventArgs { ActionResult = _actionResult, ActivationDate = _datePicker.DateTime});
        }

        /// <summary>
        /// Attaches the button handlers here, once for each created view, rather than in OnResume.
        /// </summary>
        public void SetupView(View view)
		{
			_title = view.FindViewById<TextView>(Resource.Id.dialog_title);
			_okButton = view.FindViewById<Button>(Resource.Id.okButton);
			_dismissButton = view.FindViewById<Button>(Resource.Id.dismissButton);
		    _bookView = view.FindViewById(Resource.Id.holdPreviewLayout);
			_datePicker = view.FindViewById<DatePicker>(Resource.Id.datePicker);
			var now = Java.Util.Calendar.Instance;
			// For a freeze the minimum is now plus one day, so today cannot be chosen; otherwise
			// it is now, so today is the earliest choice.
			now.Add(Java.Util.CalendarField.DayOfYear, _freeze ? 1 : 0);
			// One second is subtracted, putting the minimum just before that instant.
			_datePicker.MinDate = now.TimeInMillis - 1000;
            SetBookView(_bookView);
		    _title.Text = _freeze ? GetString(Resource.String.frozen_activation_date_dialog_title) : GetString(Resource.String.activation_date_dialog_title);

            _dismissButton.Click += DismissButtonOnClick;
			_okButton.Click += OkButtonOnClick;
		}

        private void OkButtonOnClick(object sender, EventArgs eventArgs)
        {
            // The OK value depends on the freeze flag, so the DialogClosed listener can tell a
            // freeze confirm from a plain one.
            _actionResult = _freeze ? HoldActivationDateDialotResult.OkFreeze : HoldActivationDateDialotResult.Ok;
            Dialog.Dismiss();
        }

        private void DismissButtonOnClick(object sender, EventArgs eventArgs)
        {
            _actionResult = HoldActivationDateDialotResult.Cancel;
            Dialog.Dismiss();
        }
    }
}
