namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// A pickup branch in the list of hold locations: the same name and code as a hold's pickup
    /// location.
    /// </summary>
    public class LocationApiModel : PickupLocationApiModel
    {
    }
}
