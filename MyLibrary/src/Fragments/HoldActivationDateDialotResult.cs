/*
 * Five dialog outcomes: cancel, confirm, and freeze or unfreeze choices.
 */
namespace MyLibrary.Fragments
{
    public enum HoldActivationDateDialotResult
    {
        Cancel,
        Unfreeze,
        Freeze,
        Ok,
        OkFreeze
    }
}
