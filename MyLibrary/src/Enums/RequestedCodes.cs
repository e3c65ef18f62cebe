/*
 * Explicit integer codes from 2 to 7, each naming one kind of request.
 */
namespace MyLibrary.Enums
{
    public enum RequestedCodes
    {
        SearchCatalog = 2,
        SignInForCheckout = 3,
        SignInForPlaceOnHold = 4,
        SelectedBibRecord = 5,
        KeywordSearch = 6,
        ShowCard = 7
    }
}
