/*
 * Action outcomes: success, failure, missing sign-in, fee charged, or cancellation.
 */
namespace MyLibrary.ViewModels
{
    public enum ActionResult
    {
        Success,
        Faild,
        UserNotAuthenticated,
        FeeCharged,
        Canceled
    }
}
