/*
 * Declares a settable error flag and a list of ServiceErrorModel entries for models that can
 * report failures.
 */
using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public interface ICanHaveError
    {
        bool HasError { get; set; }
        List<ServiceErrorModel> ErrorList { get; set; }
    }
}
