/*
 * Typed profile returned by IAccountRepository.GetProfile; ExpirationDate is nullable, so a
 * profile may carry no expiration date.
 */
using System;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class ProfileModelApiModel
    {
        public int Id { get; set; }

        public string PatronId { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool Secured { get; set; }

        public DateTime? ExpirationDate { get; set; }
        public string BlockInfo { get; set; }
    }
}
