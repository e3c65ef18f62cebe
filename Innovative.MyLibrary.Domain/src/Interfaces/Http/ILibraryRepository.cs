/*
 * Contract for loading the library list, a single library by id, material types and available
 * features over HTTP.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Http
{
    public interface ILibraryRepository
    {
        Task<List<LibraryInfoApiModel>> GetLibraries();

        Task<LibraryApiModel> GetLibrary(int id);

        Task<List<MaterialTypeApiModel>> GetMaterialTypes();

        Task<List<FeatureApiModel>> GetAvailableFeatures();
    }
}
