namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One material type as the server lists it: the display name, its category and its code.
    /// </summary>
    public class MaterialTypeApiModel
    {
        public string Name { get; set; }

        public string MaterialTypeCategory { get; set; }

        public string Code { get; set; }
    }
}
