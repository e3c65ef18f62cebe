namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Outcome of an e-book hold, checkout or hold cancellation.
    /// </summary>
    public class PlaceeBookOnHoldResponse
    {
        public bool IsSuccess { get; set; }
    }
}
