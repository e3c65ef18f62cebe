/*
 * Holds one charge for the app, field for field as in FineApiModel.
 */
namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One charge the patron owes.
    /// </summary>
    public class Fine
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public string Description { get; set; }

        public string ChargeTypeDisplay { get; set; }

        public string Isbn { get; set; }

        /// <summary>
        /// A decimal, so currency amounts add up without binary rounding.
        /// </summary>
        public decimal TotalAmount { get; set; }
    }
}
