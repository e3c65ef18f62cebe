namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// Result of a server call that answers with a status and no body.
    /// </summary>
    public class EmptyApiModel
    {
        public bool ActionSuccessful { get; set; }
    }
}
