using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// Error body with a list of errors, {"Errors":[{"Code":…,"Message":…}]}. Errors starts empty,
    /// so a body without it parses as no errors. CallerMethodName is filled in by the client.
    /// </summary>
    public class ArrayErrorApiModel
    {
        public List<Error> Errors { get; set; } = new List<Error>();

        public string CallerMethodName { get; set; }
    }
}
