/*
 * Version-check result from GetActualVersion: whether an update is required, plus errors that each
 * have a code, cause and message.
 */
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class Error
    {
        public string Code { get; set; }

        public string Cause { get; set; }

        public string Message { get; set; }
    }

    public class VersionsApiModel
    {
        public List<Error> Errors { get; set; }

        public bool UpdateRequired { get; set; }
    }
}
