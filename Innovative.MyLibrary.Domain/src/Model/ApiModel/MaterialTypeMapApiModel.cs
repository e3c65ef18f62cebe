/*
 * Maps a material type code to a primary and a secondary category.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class MaterialTypeMapApiModel
    {
        public string MaterialTypeCategory { get; set; }

        public string SecondaryMaterialTypeCategory { get; set; }

        public string Code { get; set; }
    }
}
