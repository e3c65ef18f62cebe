using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// What every service call returns: the data, or the errors that kept it from coming. The error
    /// list is never null, and an entry in it counts as an error even when HasError was not set.
    /// </summary>
    public class ServiceModel<T> : ICanHaveError
    {
        private bool _hasError;

        public T Data { get; set; }

        public bool HasError
        {
            get => _hasError || ErrorList?.Count > 0;
            set => _hasError = value;
        }

        public List<ServiceErrorModel> ErrorList { get; set; } = new List<ServiceErrorModel>();
    }
}
