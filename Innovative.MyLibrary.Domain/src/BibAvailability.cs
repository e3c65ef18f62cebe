/*
 * Availability values for a bibliographic record; NotParced, value zero, is the enum's default.
 */
namespace Innovative.MyLibrary.Domain
{
	public enum BibAvailability
	{
		NotParced,
		UnavailableForHold,
		SeeLinksBelow,
		Available,
		AvailableForHold,
		None,
		NotAvailable,
		External,
		SeeStaff
	}
}
