namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Outcome of an account change such as a new e-mail address or PIN.
    /// </summary>
    public class ActionResponse
    {
        public bool ActionSuccessful { get; set; }
    }
}
