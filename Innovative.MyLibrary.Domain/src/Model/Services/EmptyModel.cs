namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Outcome of a hold action that returns no data. The flag keeps the spelling its callers use.
    /// </summary>
    public class EmptyModel
    {
        public bool ActionSucessful { get; set; }
    }
}
