namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One optional feature of a library and whether it is on.
    /// </summary>
    public class FeatureApiModel
    {
        public string FeatureName { get; set; }

        public bool IsAvailable { get; set; }
    }
}
