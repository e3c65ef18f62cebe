/*
 * Contract for freezing or unfreezing a hold, given a title, returning an ActionResult.
 */
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.ViewModels;

namespace MyLibrary.ApplicationServices.PlaceHold
{
    public interface IPlaceFreezeDecorator
    {
        Task<ActionResult> Handle(Hold hold, bool freeze, string title);
    }
}
