/*
 * An all-string profile shape, whereas ProfileModelApiModel types Id, Secured and ExpirationDate
 * as int, bool and nullable DateTime.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class ProfileModelApiJSONModel
    {
        public string Id { get; set; }

        public string PatronId { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Secured { get; set; }

        public string ExpirationDate { get; set; }
        public string BlockInfo { get; set; }
    }
}
