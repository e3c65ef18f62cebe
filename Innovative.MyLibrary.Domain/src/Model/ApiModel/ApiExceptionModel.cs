namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One error the server reported: its code, which picks the message shown, and its text.
    /// </summary>
    public class ApiExceptionModel
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }
}
