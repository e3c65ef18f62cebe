namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Outcome of returning an e-book early.
    /// </summary>
    public class CancelCheckinResponse
    {
        public CancelCheckinResponse(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; set; }
    }
}
