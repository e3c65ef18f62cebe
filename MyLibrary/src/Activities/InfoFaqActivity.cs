/*
 * Shows an FAQ screen with nine fixed question and answer pairs in an expandable list that keeps
 * one group expanded at a time, plus the library name, phone number and email taken from
 * AppSettingsManager. The phone and email buttons dial or open email through CrossMessaging, using
 * the number and address held by the view model. The view model is resolved in the constructor,
 * and OnCreate fetches it for the current library as its last step. A single-slot semaphore makes
 * OnResume's library-changed check wait until OnCreate's setup and fetch have finished. OnResume
 * and the LibraryChanged event both refresh the shown name through RefreshLibraryUI.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using Plugin.Messaging;
using MyLibrary.Helpers;
using Android.Content.PM;
using MyLibrary.Adapters;
using MyLibrary.ViewModels;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using System;
using Innovative.MyLibrary.Domain.Model;

namespace MyLibrary.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "FAQ", ConfigurationChanges = ConfigChanges.Locale)]
    public class InfoFaqActivity : BaseDrawerActivity, Helpers.LibraryInfo.IRefreshLibraryInfo
    {
        LibraryDetailsViewModel _viewModel;
        private FaqExpandableListAdapter _listAdapter;
        private Android.Widget.ExpandableListView _expListView;
        private List<String> _listDataHeader;
        private Dictionary<string, List<string>> _listDataChild;
        /// <summary>
        /// Index of the group expanded last; it starts at -1, before any group has been expanded.
        /// </summary>
        private int _previousGroup = -1;
        private TextView _faqLibraryNameTextView;
        private TextView _faqPhoneNumberButton;
        private TextView _faqEmailButton;
        /// <summary>
        /// Initial and maximum count are both 1, so the guarded parts of OnCreate and OnResume run
        /// one at a time.
        /// </summary>
        SemaphoreSlim _creationSemaphore = new SemaphoreSlim(1, 1);

        public InfoFaqActivity()
        {
            // Resolved in the constructor, so the view model exists before any lifecycle method
            // uses it.
            _viewModel = DependencyContainer.Container.Resolve<LibraryDetailsViewModel>();
        }

        protected override int LayoutResource => Resource.Layout.activity_info_faq;

        public override string GetAnalyticsScreenName()
        {
            return GetString(Resource.String.faq_activity_title);
        }

        public override void RefreshLibraryUI(Library library)
        {
            base.RefreshLibraryUI(library);
            // The update is posted to the UI thread because it can arrive from the LibraryChanged
            // event or after an await. The null check skips it if OnCreate has not found the view
            // yet, and the text comes from AppSettingsManager.CurrentLibraryName rather than from
            // the library argument.
            RunOnUiThread(() =>
            {
                if (_faqLibraryNameTextView != null)
                {
                    _faqLibraryNameTextView.Text = (AppSettingsManager.CurrentLibraryName);
                }
            });
            
        }
        public async Task<bool> CheckLibraryChanged()
        {
            return await _viewModel.CheckLibraryChanged();
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // OnCreate takes the free semaphore at once and holds it across the library fetch, so
            // this wait resumes only after that fetch completes; the changed check then sees the
            // fetched data.
            await _creationSemaphore.WaitAsync();
            try
            {
                if (await CheckLibraryChanged())
                {
                    RefreshLibraryUI(_viewModel.Library);
                }
            }
            finally
            {
                // Released in finally, so a failing check does not block later resumes.
                _creationSemaphore.Release();
            }
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            await _creationSemaphore.WaitAsync();
            try
            {
                Title = GetString(Resource.String.faq_activity_title);

                // prepare data
                FillFaqListData();

                

                // setup view objects
                _faqLibraryNameTextView = FindViewById<TextView>(Resource.Id.faq_library_name_text_view);
                _faqPhoneNumberButton = FindViewById<TextView>(Resource.Id.faq_phone_button);
                _faqEmailButton = FindViewById<TextView>(Resource.Id.faq_email_button);

                // Needs the three text views found just above; the contact text comes from
                // AppSettingsManager, not from the view model.
                SetupContactInfo();

                // setup FAQ expandable list
                _listAdapter = new FaqExpandableListAdapter(this, _listDataHeader, _listDataChild);

                _expListView = FindViewById<ExpandableListView>(Resource.Id.lvExp);
                _expListView.SetAdapter(_listAdapter);

                var displayMetrics = new Android.Util.DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

                // The indicator is placed relative to the full screen width, between 50dp and 10dp
                // from the right edge. For example, a width of 1080 px at density 3 gives a left
                // bound of 1080 - 150 = 930 and a right bound of 1080 - 30 = 1050.
                var width = displayMetrics.WidthPixels;

                // SetIndicatorBoundsRelative exists only from API level 18, so older versions use
                // the absolute bounds call.
                if ((int)global::Android.OS.Build.VERSION.SdkInt < 18)
                {
                    _expListView.SetIndicatorBounds(width - GetPixelFromDips(50), width - GetPixelFromDips(10));
                }
                else
                {
                    _expListView.SetIndicatorBoundsRelative(width - GetPixelFromDips(50), width - GetPixelFromDips(10));
                }
                _expListView.ForceLayout();

                // The fetch runs while the semaphore is held, which is what makes OnResume's check
                // wait for it.
                await _viewModel.FetchLibraryCommand(AppSettingsManager.CurrentLibraryId);

            }
            finally
            {
                _creationSemaphore.Release();
            }
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _faqEmailButton.Click += FaqEmailButton_Click;
            _faqPhoneNumberButton.Click += FaqPhoneNumberButton_Click;
            _expListView.GroupExpand += ExpListView_GroupExpand;
            _expListView.GroupCollapse += ExpListView_GroupCollapse;

            // Removed again in OnUnsubscribe, so library changes stop refreshing this screen once
            // it unsubscribes.
            LibraryStorageHelper.LibraryChanged += LibraryStorageHelperOnLibraryChanged;

        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _faqEmailButton.Click -= FaqEmailButton_Click;
            _faqPhoneNumberButton.Click -= FaqPhoneNumberButton_Click;
            _expListView.GroupExpand -= ExpListView_GroupExpand;
            _expListView.GroupCollapse -= ExpListView_GroupCollapse;

            LibraryStorageHelper.LibraryChanged -= LibraryStorageHelperOnLibraryChanged;
        }

        public int GetPixelFromDips(float dips)
        { 
            // Get the screen's density scale
            var scale = Resources.DisplayMetrics.Density;
            // Convert the dps to pixels, based on density scale
            return (int)(dips * scale + 0.5f);
        }

        void ExpListView_GroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
        {
        }

        void ExpListView_GroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
        {
            // The group object is the question string, which is used in the analytics label
            // "[screen].[FAQ_element].[question]".
            var textMessage = (string)_listAdapter.GetGroup(e.GroupPosition);

            SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "FAQ_element", textMessage), "source");

            // Collapsing the previous group keeps only one answer open. For example, with group 2
            // open, expanding group 5 collapses 2 and _previousGroup becomes 5; expanding the
            // group that is already recorded skips the collapse.
            if (e.GroupPosition != _previousGroup)
            {
                _expListView.CollapseGroup(this._previousGroup);
            }
            _previousGroup = e.GroupPosition;
        }

        /// <summary>
        /// Method to call the library phone number
        /// </summary>
        void FaqPhoneNumberButton_Click(object sender, EventArgs e)
        {
            SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", "Library phone link"), "source");

            // Both checks must pass. A device that cannot dial, a library that has not been loaded
            // or a blank phone number all end at the error message.
            if (CrossMessaging.Current.PhoneDialer.CanMakePhoneCall)
            {
                if (!String.IsNullOrWhiteSpace(_viewModel.Library?.LibraryPhoneNumber))
                {
                    CrossMessaging.Current.PhoneDialer.MakePhoneCall(_viewModel.Library.LibraryPhoneNumber);
                    return;
                }
            }

            MsgHelper.ShowErrorMessage(GetString(Resource.String.faq_call_failed), null);
        }

        /// <summary>
        /// Method to open email app
        /// </summary>
        void FaqEmailButton_Click(object sender, EventArgs e)
        {
            SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", "Library email link"), "source");

            // Both checks must pass. A device that cannot send email, a library that has not been
            // loaded or a blank email address all end at the error message.
            if (CrossMessaging.Current.EmailMessenger.CanSendEmail)
            {
                if (!String.IsNullOrWhiteSpace(_viewModel.Library?.LibraryEmail))
                {
                    CrossMessaging.Current.EmailMessenger.SendEmail(_viewModel.Library.LibraryEmail);
                    return;
                }
            }

            MsgHelper.ShowErrorMessage(GetString(Resource.String.faq_email_failed), null);
        }

        void LibraryStorageHelperOnLibraryChanged(object sender, Library library)
        {
            RefreshLibraryUI(library);
        }

        /// <summary>
        /// Setups the contact informationk.
        /// </summary>
        private void SetupContactInfo()
        {
            _faqEmailButton.Text = AppSettingsManager.CurrentLibraryContactEmail;
            _faqPhoneNumberButton.Text = AppSettingsManager.CurrentLibraryContactPhone;
            _faqLibraryNameTextView.Text = AppSettingsManager.CurrentLibraryName;
        }

        /// <summary>
        /// Fills Frequently Asked Questions list data
        /// </summary>
        private void FillFaqListData()
        {
            // Adding header data
            _listDataHeader = new List<string>
            {
                GetString(Resource.String.faq_question_one),
                GetString(Resource.String.faq_question_two),
                GetString(Resource.String.faq_question_three),
                GetString(Resource.String.faq_question_four),
                GetString(Resource.String.faq_question_five),
                GetString(Resource.String.faq_question_six),
                GetString(Resource.String.faq_question_seven),
                GetString(Resource.String.faq_question_eight),
                GetString(Resource.String.faq_question_nine)

            };

            // The question strings are the dictionary keys, so every question text must be
            // distinct, because the initializer adds each pair by key and a repeated key throws
            // ArgumentException. Each answer list holds one string, and answer n pairs with header
            // index n - 1.
            _listDataChild = new Dictionary<string, List<string>>
            {
                {
                    _listDataHeader[0], new List<string>() {GetString(Resource.String.faq_answer_one)}
                },
                {
                    _listDataHeader[1], new List<string>() {GetString(Resource.String.faq_answer_two)}
                },
                {
                    _listDataHeader[2], new List<string>() {GetString(Resource.String.faq_answer_three)}
                },
                {
                    _listDataHeader[3], new List<string>() {GetString(Resource.String.faq_answer_four)}
                },
                {
                    _listDataHeader[4], new List<string>() {GetString(Resource.String.faq_answer_five)}
                },
                {
                    _listDataHeader[5], new List<string>() {GetString(Resource.String.faq_answer_six)}
                },
                {
                    _listDataHeader[6], new List<string>() {GetString(Resource.String.faq_answer_seven)}
                },
                {
                    _listDataHeader[7], new List<string>() {GetString(Resource.String.faq_answer_eight)}
                },
                {
                    _listDataHeader[8], new List<string>() {GetString(Resource.String.faq_answer_nine)}
                }
            };
        }

    }
}
