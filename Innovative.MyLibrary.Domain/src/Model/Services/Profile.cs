/*
 * A plain holder for the signed-in patron's profile: settable properties with no logic of their
 * own, filled and read by other code.
 */
using System;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// The signed-in patron's profile.
    /// </summary>
    public class Profile
    {
        public int Id { get; set; }

        public string PatronId { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string BlockInfo { get; set; }

        public bool Secured { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}
