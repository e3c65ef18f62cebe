/*
 * A status given by its name and code.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class StatusApiModel
    {
        public string Name { get; set; }

        public string Code { get; set; }
    }
}
