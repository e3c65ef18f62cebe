/*
 * Lists the patron's fines and shows their total. OnCreate finds the views, hides the list and
 * starts RefreshListView on a pool thread without awaiting it. RefreshListView fetches the fines
 * through the account view model resolved from the container, then on the UI thread builds a new
 * adapter and writes the summed amount into the header text.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Adapters;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;

namespace MyLibrary.Activities
{
    [Activity(Label = "My Account",
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class MyAccountOwedActivity : BaseDrawerActivity
    {
        private readonly MyAccountViewModel _viewModel = DependencyContainer.Container.Resolve<MyAccountViewModel>();

        private ObservableCollection<Fine> _fines;

        private ListView _owedListView;
        private TextView _owedEmptyTextView;
        private TextView _owedSumTextView;


        protected override int LayoutResource => Resource.Layout.MyAccountOwed;

        public override string GetAnalyticsScreenName()
        {
            return "Owed";
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.side_menu_my_account);

            base.OnCreate(savedInstanceState);

            _owedListView = FindViewById<ListView>(Resource.Id.lvOwed);
            _owedEmptyTextView = FindViewById<TextView>(Resource.Id.tvOwedEmpty);
            _owedEmptyTextView.Visibility = Android.Views.ViewStates.Invisible;
            _owedSumTextView = FindViewById<TextView>(Resource.Id.tvOwedSum);

            _owedListView.EmptyView = _owedEmptyTextView;

            _owedListView.Visibility = Android.Views.ViewStates.Gone;

            Task.Run(async () => { await RefreshListView(); });
        }

        /// <summary>
        /// Runs on a pool thread; only the view updates inside RunOnUiThread touch the UI, and the
        /// loading indicator is hidden before them.
        /// </summary>
        private async Task RefreshListView()
        {
            MsgHelper.ShowLoading();

            await _viewModel.FetchAccountFines(true);

            MsgHelper.HideLoading();

            RunOnUiThread(() =>
                          {
                              _fines = new ObservableCollection<Fine>(_viewModel.Fines);

                              // A new adapter is built on every refresh rather than updating an
                              // existing one.
                              var adapter = new MyAccountOwedListAdapter(this, _fines);

                              _owedListView.Adapter = adapter;

                              // The total is the sum of TotalAmount over all fines, placed into
                              // the format resource; for example, fines of 1.50 and 2.25 give
                              // 3.75.
                              _owedSumTextView.Text = string.Format(GetString(Resource.String.my_account_owed_sum_format),
                                                                    _fines.Sum(f => f.TotalAmount));

                              // With no fines, the total line is hidden. Otherwise the list is
                              // made visible, because OnCreate set it to Gone.
                              if (_fines?.Count == 0)
                              {
                                  _owedSumTextView.Visibility = Android.Views.ViewStates.Gone;
                              }
                              else
                              {
                                  _owedListView.Visibility = Android.Views.ViewStates.Visible;
                              }
                          });
        }
    }
}
