namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One error for the user: the localized message and title, and whether it is shown as an alert.
    /// </summary>
    public class ServiceErrorModel
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public string Title { get; set; }

        public bool IsAlert { get; set; }
    }
}
