namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One optional feature of a library, such as keyword search, and whether it is on.
    /// </summary>
    public class Feature
    {
        public string FeatureName { get; set; }

        public bool IsAvailable { get; set; }
    }
}
