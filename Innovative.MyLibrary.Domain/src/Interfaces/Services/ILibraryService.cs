/*
 * Declares asynchronous lookups, each wrapped in a ServiceModel: all libraries, one library by id,
 * material type maps and available features.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Interfaces.Services
{
    public interface ILibraryService
    {
        Task<ServiceModel<List<LibraryInfo>>> GetLibraries();
        /// <summary>
        /// useCache defaults to true, so a caller must pass false explicitly to opt out.
        /// </summary>
        Task<ServiceModel<Library>> GetLibrary(int id, bool useCache = true);
        Task<ServiceModel<List<MaterialTypeMapApiModel>>> GetMaterialTypes();
        Task<ServiceModel<List<Feature>>> GetAvailableFeatures();
    }
}
