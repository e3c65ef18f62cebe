namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The text shown for an error code: a title, a description, and whether it is an alert.
    /// </summary>
    public class LocalizedErrorMessage
    {
        public string ErrorTitle { get; set; }

        public string ErrorDescription { get; set; }

        public bool IsAlert { get; set; }
    }
}
