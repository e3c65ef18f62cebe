/*
 * Runs the freeze or reactivate flow for a physical hold behind a Task the caller awaits. Handle
 * stores the hold, the freeze flag and the title in fields, creates a new TaskCompletionSource and
 * shows a date dialog. The dialog's close event, or OnDateSet, then calls FreezeHold or
 * UnFreezeHold. Those send FreezePhysicalHold through the resolved ITitleService, show the outcome
 * and complete the task with Success, Faild or Canceled. Because this state lives in fields,
 * Handle must run before either event handler, and a later Handle call replaces the pending flow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Autofac;
using Plugin.CurrentActivity;
using MyLibrary.Fragments;
using MyLibrary.Helpers;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Managers;
using MyLibrary.ViewModels;

namespace MyLibrary.ApplicationServices.PlaceHold
{
    public class PolarisPlaceFreezeDecorator : IPlaceFreezeDecorator
    {
        Action<Exception, Dictionary<string, string>> _exceptionHandler;
        Action<List<ServiceErrorModel>> _errorsHandler;

        Hold _hold;
        bool _freeze;
        string _title;
        /// <summary>
        /// The task returned by Handle, finished by the dialog handlers or the request methods.
        /// </summary>
        TaskCompletionSource<ActionResult> _compelationSource;

        public ITitleService TitleService => DependencyContainer.Container.Resolve<ITitleService>();

        public PolarisPlaceFreezeDecorator(Action<Exception, Dictionary<string, string>> exceptionHandler, Action<List<ServiceErrorModel>> errorsHandler)
        {
            _errorsHandler = errorsHandler;
            _exceptionHandler = exceptionHandler;
        }

        //Open date picker dialog to select date
        public Task<ActionResult> Handle(Hold hold, bool freeze, string title)
        {

            _hold = hold;
            _freeze = freeze;
            _title = title;

            _compelationSource = new TaskCompletionSource<ActionResult>();

            var frag = new HoldActionsDateDialogFragment(hold, freeze);
            var ft = CrossCurrentActivity.Current.Activity.FragmentManager.BeginTransaction();

            frag.DialogClosed += HoldFragmentOnDialogClosed;
            frag.Show(ft, "Reactivation_date_dialog");

            // The loading indicator is hidden while the user picks a date; the request methods
            // show it again.
            MsgHelper.HideLoading();

            return _compelationSource.Task;
        }

        //Request to freeze
        public Task FreezeHold(int holdId, bool freeze, string title, DateTime? selectedDate)
        {

            // The request sends the stored _hold's Id together with the freeze flag and the
            // selected date.
            return Task.Run(async () =>
            {

                MsgHelper.ShowLoading(null);
                var response = await TitleService.FreezePhysicalHold(_hold.Id, freeze, selectedDate);

                if (response.HasError == true)
                {
                    _errorsHandler(response.ErrorList);
                    _compelationSource.SetResult(ActionResult.Faild);
                    return;

                }

                var activity = CrossCurrentActivity.Current.Activity;
                // The success message names the title and the selected date, or today's date when
                // none was picked.
                MsgHelper.ShowAlertMessage(string.Format(activity.Resources.GetString(Resource.String.hold_freeze_success_msg), _title, selectedDate.HasValue ? selectedDate.Value.ConvertToShortDate() : DateTime.Now.ConvertToShortDate()), activity.Resources.GetString(Resource.String.hold_confirmation_title), activity.Resources.GetString(Resource.String.hold_freeze_success_title));
                _compelationSource.SetResult(ActionResult.Success);

                return;
            });
        }

        //Request unfreeze
        public Task UnFreezeHold(int holdId, bool freeze, string title, DateTime? selectedDate)
        {

            return Task.Run(async () =>
            {

                MsgHelper.ShowLoading(null);

                // A null date never compares as after today. Example: with freeze false and
                // tomorrow chosen, freeze flips to true, and the hold is frozen until that date
                // instead of being reactivated now.
                if (selectedDate > DateTime.Today)
                {
                    freeze = !freeze;
                }

                // Unfreezing for today sends no date at all, which selects the plain reactivated
                // message below.
                if (!freeze && object.Equals(selectedDate, DateTime.Today))
                {
                    selectedDate = null;
                }

                var response = await TitleService.FreezePhysicalHold(_hold.Id, freeze, selectedDate);

                if (response.HasError == true)
                {
                    _errorsHandler(response.ErrorList);
                    _compelationSource.SetResult(ActionResult.Faild);
                    return;
                }

                var activity = CrossCurrentActivity.Current.Activity;


                if (!selectedDate.HasValue)
                {
                    MsgHelper.ShowAlertMessage(activity.Resources.GetString(Resource.String.reactivated_on_success_msg), activity.Resources.GetString(Resource.String.hold_confirmation_title), null);
                }
                else
                {
                    MsgHelper.ShowAlertMessage(string.Format(activity.Resources.GetString(Resource.String.hold_freeze_success_msg), _title, selectedDate.HasValue ? selectedDate.Value.ConvertToShortDate() : DateTime.Today.ConvertToShortDate()), activity.Resources.GetString(Resource.String.hold_confirmation_title), activity.Resources.GetString(Resource.String.hold_activate_success_title));
                }

                _compelationSource.SetResult(ActionResult.Success);

                return;
            });
        }

        private async void HoldFragmentOnDialogClosed(object sender, HoldActionsDateDialogEventArgs holdDialogEventArgs)
        {
            if (holdDialogEventArgs.ActionResult == HoldActivationDateDialotResult.Cancel)
            {
                _compelationSource.SetResult(ActionResult.Canceled);
                return;
            }

            // Built before the request so the exception handler receives the hold id and freeze
            // flag as context.
            var extraData = new Dictionary<string, string> {
                { "Id", _hold.Id.ToString() },
                { "_freeze", _freeze.ToString() }
            };

            try
            {
                var selectedDate = holdDialogEventArgs.ActivationDate;

                if (_freeze == true)
                {
                    await FreezeHold(_hold.Id, _freeze, _title, selectedDate);
                    return;

                }

                await UnFreezeHold(_hold.Id, _freeze, _title, selectedDate);
            }
            catch (Exception ex)
            {
                _exceptionHandler(ex, extraData);
                _compelationSource.SetResult(ActionResult.Faild);
            }
            finally
            {
                // Detaches from the dialog so that a later close of the same fragment does not run
                // this flow again.
                var frgament = sender as HoldActionsDateDialogFragment;
                if (frgament != null)
                    frgament.DialogClosed -= HoldFragmentOnDialogClosed;
            }

        }

        /// <summary>
        /// Alternate entry from a DatePickerDialog: a picked date is always passed, and there is no
        /// cancel path.
        /// </summary>
        public async void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs args)
        {
            var extraData = new Dictionary<string, string> {
                { "Id", _hold.Id.ToString() },
                { "_freeze", _freeze.ToString() }
            };

            try
            {
                var selectedDate = new DateTime?(args.Date);

                if (_freeze == true)
                {
                    await FreezeHold(_hold.Id, _freeze, _title, selectedDate);
                    return;
                }

                await UnFreezeHold(_hold.Id, _freeze, _title, selectedDate);
            }
            catch (Exception ex)
            {
                _exceptionHandler(ex, extraData);
                _compelationSource.SetResult(ActionResult.Faild);
            }
        }
    }
}
