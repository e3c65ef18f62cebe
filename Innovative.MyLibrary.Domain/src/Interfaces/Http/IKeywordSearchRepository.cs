/*
 * Contract for a paged keyword search filtered by a material type code.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Http
{
    public interface IKeywordSearchRepository
    {
        Task<KeywordSearchDictionary> GetFindResults(string keyword, int page, string matTypeCode);
    }
}
