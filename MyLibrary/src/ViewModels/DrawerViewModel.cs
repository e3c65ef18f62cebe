/*
 * Exposes a single drawer action that asks the account service to remove ephemeral holds and has
 * no error handling.
 */
namespace MyLibrary.ViewModels
{
    using System.Threading.Tasks;

    using Innovative.MyLibrary.Domain.Model.Services;
    using Innovative.MyLibrary.Services;

    public class DrawerViewModel : MobileServicesBaseViewModel
    {
        public async Task RemoveEphemeralHolds()
        {
            await AccountService.RemoveEphemeralHolds();
        }
    }
}
