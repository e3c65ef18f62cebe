namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// A prompt of a fee response: the same code, cause and message as an error entry. Cause reads
    /// like "The library charges $1.00 for hold requests".
    /// </summary>
    public class ErrorWithMessageAndCode : Error
    {
    }
}
