/*
 * Declares a single asynchronous keyword search that returns one requested page as a
 * BibliographicRecordDictionary, taking material type maps and a type code filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Interfaces.Services
{
    public interface IKeywordSearchService
    {
        Task<ServiceModel<BibliographicRecordDictionary>> GetFindResults(string keyword,int page,IEnumerable<MaterialTypeMapApiModel> materialTypes,string matTypeCodeFilter);
    }
}
