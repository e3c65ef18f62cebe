/*
 * Lets Json.NET write and parse dates using a caller-supplied format string instead of ISO.
 */
using Newtonsoft.Json.Converters;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{

    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(string format)
        {
            DateTimeFormat = format;
        }
    }
}
