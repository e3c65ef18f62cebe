/*
 * Asks the title service to freeze or reactivate one hold and maps the outcome to an ActionResult:
 * reported errors go to the errors callback, thrown exceptions go to the exception callback, and
 * success shows a confirmation alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;
using Plugin.CurrentActivity;

namespace MyLibrary.ApplicationServices.PlaceHold
{
    /// <summary>
    /// Freezes or reactivates a hold at once: a Sierra hold is frozen without an activation date.
    /// </summary>
    public class SierraPlaceFreezeDecorator : IPlaceFreezeDecorator
    {
        readonly Action<Exception, Dictionary<string, string>> _exceptionHandler;
        readonly Action<List<ServiceErrorModel>> _errorsHandler;

        /// <summary>
        /// Resolved from the container on each access, not held in a field.
        /// </summary>
        public ITitleService TitleService => DependencyContainer.Container.Resolve<ITitleService>();

        public SierraPlaceFreezeDecorator(Action<Exception, Dictionary<string, string>> exceptionHandler, Action<List<ServiceErrorModel>> errorsHandler)
        {
            _exceptionHandler = exceptionHandler;
            _errorsHandler = errorsHandler;
        }

        public async Task<ActionResult> Handle(Hold hold, bool freeze, string title)
        {
            try
            {
                var response = await TitleService.FreezePhysicalHold(hold.Id, freeze);
                if (response.HasError)
                {
                    _errorsHandler(response.ErrorList);
                    // The handler runs synchronously before Faild is returned, so the errors are
                    // already reported when the caller sees the result.
                    return ActionResult.Faild;
                }

                // Runs only after the service has applied the change; an exception from here on
                // still ends in the catch and returns Faild.
                var resources = CrossCurrentActivity.Current.Activity.Resources;
                // True picks the freeze success text, false the reactivation message.
                MsgHelper.ShowAlertMessage(resources.GetString(freeze ? Resource.String.hold_freeze_success_title : Resource.String.reactivated_on_success_msg),
                    null, resources.GetString(Resource.String.hold_confirmation_title));
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                _exceptionHandler(ex, new Dictionary<string, string> { { "Id", hold.Id.ToString() }, { "_freeze", freeze.ToString() } });
                return ActionResult.Faild;
            }
        }
    }
}
