/*
 * Holds the string constants used to build analytics events: format patterns, parameter keys,
 * event names and the values logged under each event.
 */
namespace MyLibrary.Infrastructure.Analytics
{
	public class AnalyticsActionNames
	{
		/// <summary>
		/// These are filled like String.Format: "Holds" and "Cancel" give "[Holds].[Cancel]". The
		/// Action form adds a third bracketed part.
		/// </summary>
		public const string AnalyticsFormatStringShort = "[{0}].[{1}]";
		public const string AnalyticsFormatStringAction = "[{0}].[{1}].[{2}]";
		/// <summary>
		/// The last argument goes inside the final bracket: "A", "B", "Tap" and "Confirm" give
		/// "[A].[B].[Tap (pop-up:Confirm)]".
		/// </summary>
		public const string AnalyticsFormatStringPopupAction = "[{0}].[{1}].[{2} (pop-up:{3})]";
		/// <summary>
		/// Joins two bracketed names with an arrow: "Home" and "Search" give "[Home]-&gt;[Search]".
		/// </summary>
		public const string AnalyticsFormatStringPath = "[{0}]->[{1}]";

		public const string MenuIcon = "Menu_icon";

		/// <summary>
		/// Keys for event parameters; FirebaseAnalyticsServer writes each parameter key unchanged
		/// into the event bundle.
		/// </summary>
		public const string ParameterNameAction = "action";
		public const string ParameterNameSource = "source";
		public const string ParameterNamePath = "path";
		public const string ParameterNameName = "name";
		public const string ParameterNameScreen = "screen_name";

		/// <summary>
		/// In the hold and checkout groups, each begin_ value has a matching success value and a
		/// _failed value, for example begin_cancel_hold, hold_canceled and cancel_hold_failed.
		/// </summary>
		public const string OnHoldEventName = "ML_HOLDS";
		public const string OnHoldBegin = "begin_place_hold";
		public const string OnHoldBeginChangePickupLocation = "begin_change_pickup_location";
		public const string OnHoldBeginSuspendHold = "begin_suspend_hold";
		public const string OnHoldBeginResumeHold = "begin_resume_hold";
		public const string OnHoldBeginCancelHold = "begin_cancel_hold";
		public const string OnHoldHolpPlaced = "hold_placed";
		public const string OnHoldPickupLocationChanged = "pickup_location_changed";
		public const string OnHoldHoldSuspended = "hold_suspended";
		public const string OnHoldHoldResumed = "hold_resumed";
		public const string OnHoldHoldCanceled = "hold_canceled";
		public const string OnHoldPlaceHoldFailed = "place_hold_failed";
		public const string OnHoldChangePickupLocationFailed = "change_pickup_location_failed";
		public const string OnHoldSuspendHoldFailed = "suspend_hold_failed";
		public const string OnHoldResumeHoldFailed = "resume_hold_failed";
		public const string OnHoldCancelHoldFailed = "cancel_hold_failed";

		/// <summary>
		/// Checkout, renew and return follow the same begin, success and failed pattern as the hold
		/// values.
		/// </summary>
		public const string CheckoutEventName = "ML_CHECKOUTS";
		public const string CheckoutBegin = "begin_checkout";
		public const string CheckoutBeginRenew = "begin_renew";
		public const string CheckoutBeginReturn = "begin_return";
		public const string CheckoutCheckedOut = "checked_out";
		public const string CheckoutRenewed = "renewed";
		public const string CheckoutReturned = "returned";
		public const string CheckoutFailed = "checkout_failed";
		public const string CheckoutRenewFailed = "renew_failed";
		public const string CheckoutReturnFailed = "return_failed";

		/// <summary>
		/// Element and action type values for generic interactions logged under ML_ACTION.
		/// </summary>
		public const string ActionEventName = "ML_ACTION";
		public const string ActionElementTypeButton = "button";
		public const string ActionActionTypeSlide = "SLIDE_ACTION";
		public const string ActionActionTypeScrollDown = "SCROLL_DOWN_ACTION";
		public const string ActionListElementName = "entry";
		public const string ActionElementTypeURL = "856_URL";
		public const string ActionElementTypeMenuItem = "menu_item";
		public const string ActionElementTypeTableRow = "table_row";
		public const string ActionElementTypeFAQElement = "FAQ_element";

		public const string ScreenEventName = "ML_SCREEN";

		/// <summary>
		/// ISBN search values cover scanning, manual entry, searching and opening details; the
		/// keyword search values mirror these, without a scan step.
		/// </summary>
		public const string ISBNSearchEventName = "ML_ISBN_SEARCH";
		public const string ISBNSearchScanBegin = "isbn_scan";
		public const string ISBNSearchManualEnter = "isbn_enter";
		public const string ISBNSearchSearch = "isbn_search";
		public const string ISBNSearchDetails = "isbn_details";

		public const string KeywordSearchEventName = "ML_KEYWORD_SEARCH";
		public const string KeywordSearchEnter = "keyword_enter";
		public const string KeywordSearchSearch = "keyword_search";
		public const string KeywordSearchDetails = "keyword_details";

		/// <summary>
		/// Single event names that have no per-step values in this class.
		/// </summary>
		public const string SocialMediaEventName = "ML_SOCIAL_MEDIA";
		public const string WebViewEventName = "ML_WEB_VIEW";
		public const string NavigationMenuEventName = "ML_SIDE_MENU";
	}
}
