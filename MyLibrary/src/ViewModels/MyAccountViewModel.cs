using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Resourses;
using Java.Net;
using Javax.Net.Ssl;
using MyLibrary.Activities;
using MyLibrary.Helpers;
using Plugin.CurrentActivity;

namespace MyLibrary.ViewModels
{
    /// <summary>
    /// The signed-in patron's account: profile, checkouts, holds, fines and the library's
    /// notifications. Each fetch raises PropertyChanged with the name of what it loaded, also when
    /// the fetch failed and the previous value stays.
    /// </summary>
    public class MyAccountViewModel : MobileServicesBaseViewModel
    {
        private Profile _profile;
        private List<Fine> _fines = new List<Fine>();
        private List<Checkout> _checkouts = new List<Checkout>();
        private List<Hold> _holds = new List<Hold>();

        public Profile Profile
        {
            get => _profile;
            private set { _profile = value; OnPropertyChanged(); }
        }

        public IEnumerable<Fine> Fines => _fines;

        public List<Checkout> Checkouts
        {
            get => _checkouts;
            set { _checkouts = value; OnPropertyChanged(); }
        }

        public List<Hold> Holds
        {
            get => _holds;
            set { _holds = value; OnPropertyChanged(); }
        }

        public List<Notification> Notifications { get; private set; } = new List<Notification>();

        public int NotificationsCount => Notifications.Count;

        /// <summary>
        /// Set on every start; while set, a new notice opens the notifications screen. That screen
        /// clears it.
        /// </summary>
        public bool ShowNotificationAlert { get; set; }

        public bool AlreadyShownMyAccountMessages { get; set; }

        public async Task FetchAll(bool useCache)
        {
            Profile = await Fetch(() => AccountService.GetProfile(useCache));
            await FetchAccountCheckouts(useCache, useCache);
            await FetchAccountHolds(useCache, useCache);
            await FetchAccountFines(useCache);
        }

        /// <summary>
        /// With loadingPage the loading indicator shows while the profile loads. A failed fetch
        /// leaves Profile null.
        /// </summary>
        public async Task<bool> FetchAccountProfile(bool loadingPage)
        {
            if (loadingPage)
            {
                MsgHelper.ShowLoading();
            }

            Profile = await Fetch(() => AccountService.GetProfile());

            if (loadingPage)
            {
                MsgHelper.HideLoading();
            }

            return Profile != null;
        }

        public async Task FetchAccountCheckouts(bool useCache, bool useCacheInEtitles)
        {
            Checkouts = await Fetch(() => AccountService.GetCheckouts(useCache, useCacheInEtitles)) ?? Checkouts;
        }

        public async Task FetchAccountHolds(bool useCache, bool useCacheInEtitles)
        {
            Holds = await Fetch(() => AccountService.GetHolds(useCache, useCacheInEtitles)) ?? Holds;
        }

        public async Task FetchAccountFines(bool useCache)
        {
            _fines = await Fetch(() => AccountService.GetFines(useCache)) ?? _fines;
            OnPropertyChanged(nameof(Fines));
        }

        /// <summary>
        /// Refreshes the cached checkouts and holds once their refresh time has come (the
        /// services' pre-cached calls), for the signed-in patron only.
        /// </summary>
        public async Task CheckForMyAccountUpdates()
        {
            if (!_settings.IsAuthenticated)
            {
                return;
            }

            Checkouts = await Fetch(() => AccountService.GetPreCachedCheckouts()) ?? Checkouts;
            Holds = await Fetch(() => AccountService.GetPreCachedHolds()) ?? Holds;
        }

        /// <summary>
        /// Loads the library's current notices. Listeners hear of them when they changed or when
        /// forceLocalRefresh asks for it; a notice newer than those seen before opens the
        /// notifications screen while ShowNotificationAlert is set.
        /// </summary>
        public async Task CheckForNotifications(bool forceLocalRefresh)
        {
            var notifications = await Fetch(() => AccountService.GetNotifications());
            if (notifications == null)
            {
                return;
            }

            var hasNewOne = notifications.Any(n => n.IsNewOne);
            var changed = hasNewOne || notifications.Count != Notifications.Count;
            Notifications = notifications;

            if (changed || forceLocalRefresh)
            {
                OnPropertyChanged(nameof(Notifications));
            }

            if (hasNewOne && ShowNotificationAlert)
            {
                var activity = CrossCurrentActivity.Current.Activity;
                activity.RunOnUiThread(() =>
                {
                    var intent = new Intent(activity, typeof(NotificationsActivity));
                    intent.PutExtra(Consts.Strings.TurnOffNavButton, true);
                    activity.StartActivity(intent);
                });
            }
        }

        /// <summary>
        /// The service's data, or null when it reported errors (shown to the user) or threw.
        /// </summary>
        private async Task<T> Fetch<T>(Func<Task<ServiceModel<T>>> fetch, [CallerMemberName] string callerName = "") where T : class
        {
            try
            {
                var response = await fetch();
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return null;
                }
                return response.Data;
            }
            catch (RequiresLoginException)
            {
                ShowErrorAndRedirectToLoginScreen();
            }
            catch (UnknownHostException)
            {
                HandleUnknownHostException();
            }
            catch (ConnectException)
            {
                HandleConnectException();
            }
            catch (SSLHandshakeException)
            {
                HandleConnectException();
            }
            catch (Exception e)
            {
                LogExceptionAndShowMessage(e, callerName: callerName);
            }
            return null;
        }
    }
}
