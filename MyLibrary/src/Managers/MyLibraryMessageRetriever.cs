/*
 * Turns error codes from the library's service layer into user-facing text taken from Android
 * string resources. GetMessage lowercases the code and switches on it. Most cases accept either a
 * symbolic name or a numeric string, and each returns a new LocalizedErrorMessage whose title and
 * description come from GetLocalizedString. Empty codes, a raw null-reference message and
 * unmatched codes fall back to ReturnDefaultMessage, which prefers the caller's own text over a
 * generic connection message. Only the hold-deletion case reads shared state: the SiteCategory of
 * the AppSettingsManager that is resolved when the instance is built.
 */
using Android.App;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;

namespace MyLibrary.Managers
{
    /// <summary>
    /// Serves IMessageRetriever callers with text from Android resources. Each call builds a fresh
    /// LocalizedErrorMessage, and the only state the instance keeps is the settings reference
    /// below, so one instance can be reused for any number of lookups.
    /// </summary>
    public class MyLibraryMessageRetriever : IMessageRetriever
    {
        /// <summary>
        /// The field initializer runs during construction, so DependencyContainer.Container must
        /// already be built and must have AppSettingsManager registered before this class is
        /// created. Autofac's Resolve throws if the service is not registered. The settings are
        /// read only by the unable_to_delete_hold / "28" case.
        /// </summary>
        private AppSettingsManager _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();

        /// <summary>
        /// Returns a populated message for every input: a known code picks its resources, and
        /// anything else falls through to the default branch. A null message is allowed because it
        /// is only read through the null-conditional operator and by ReturnDefaultMessage.
        /// </summary>
        public LocalizedErrorMessage GetMessage(string code, string message)
        {
            // IsNullOrEmpty short-circuits, so code.ToLower() below never runs on null or "". The
            // message test runs before the code switch and overrides it: code "5" with the message
            // "Object Reference Not Set To An Instance Of An Object" gets the generic text, not
            // the library-client text, because the message is lowercased before comparison.
            if (string.IsNullOrEmpty(code) || message?.ToLower() == "object reference not set to an instance of an object")
            {
                // No argument is passed, so the generic unable-to-connect resource is always used
                // here, even when the caller supplied a non-empty message.
                return new LocalizedErrorMessage { ErrorDescription = ReturnDefaultMessage() };
            }
            // Lowercasing makes symbolic names case-insensitive, so "INVALID_GRANT" and
            // "invalid_grant" match the same case. Numeric codes must match exactly: "05" or " 5"
            // does not match "5" and falls through to the default branch.
            switch (code.ToLower())
            {
                // invalid_grant has no numeric alias. Codes 0 through 55 pair each symbolic name
                // with a numeric string that returns the same message.
                case "invalid_grant":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_invalid_grant) };
                case "unknown_error":
                case "0":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unknown_error) };
                case "invalid_isbn":
                case "1":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_invalid_isbn) };
                case "skyriver_request_failed":
                case "2":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_skyriver_request_failed) };
                case "skyriver_returned_null":
                case "3":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_skyriver_returned_null) };
                case "skyriver_returned_null_title":
                case "4":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_skyriver_returned_null_title) };
                case "library_client_error":
                case "5":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_library_client_error) };
                case "no_bibs_returned_from_site_agent":
                case "6":
                    // Code 6 reuses the hold-unavailability text that code 20 also returns. Only
                    // this case sets IsAlert, so the two codes show the same wording but carry
                    // different alert flags.
                    return new LocalizedErrorMessage { IsAlert = true, ErrorDescription = GetLocalizedString(Resource.String.search_hold_unavailability) };
                case "failed_to_get_mattype_map_for_site":
                case "7":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_failed_to_get_mattype_map_for_site) };
                case "client_not_enabled":
                case "8":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_client_not_enabled) };
                case "no_bibdetails_returned_from_site_agent":
                case "9":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_no_bibdetails_returned_from_site_agent) };
                case "invalid_bib_rec_number":
                case "10":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_invalid_bib_rec_number) };
                case "no_items_info_returned_from_site_agent":
                case "11":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_no_items_info_returned_from_site_agent) };
                case "no_items_returned_from_site_agent":
                case "12":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_no_items_returned_from_site_agent) };
                case "no_patron_info_returned_from_site_agent":
                case "13":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_no_patron_info_returned_from_site_agent) };
                case "null_object_returned_from_site_agent":
                case "14":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_null_object_returned_from_site_agent) };
                case "maximum_holds_received":
                case "15":
                    // Joins two resources with ". ", giving "<maximum-holds text>.
                    // <hold-unavailability text>". If the first resource already ends with a
                    // period, the result will contain two.
                    return new LocalizedErrorMessage { ErrorDescription = $"{GetLocalizedString(Resource.String.message_retriever_maximum_holds_received)}. {GetLocalizedString(Resource.String.search_hold_unavailability)}" };
                case "problem_with_library_record":
                case "16":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_problem_with_library_record) };
                case "unable_to_load_patron_info":
                case "17":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_load_patron_info) };
                case "bib_record_cannot_be_loaded":
                case "18":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_bib_record_cannot_be_loaded) };
                case "patron_record_not_available":
                case "19":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_patron_record_not_available) };
                case "no_copies_available_for_requests":
                case "20":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.search_hold_unavailability) };
                case "request_denied_because_hold_or_checkedout_to_you":
                case "21":
                    // string.Format with no arguments still parses the resource as a format
                    // string. Text without braces comes back unchanged, but any brace or
                    // placeholder in this resource would throw FormatException, so the resource
                    // must not contain one.
                    return new LocalizedErrorMessage { ErrorDescription = string.Format(GetLocalizedString(Resource.String.message_retriever_request_denied_due_to_hold_or_checkedout)) };
                case "request_already_sent":
                case "22":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_request_already_sent) };
                case "site_internal_service_error":
                case "23":
                    // The null-coalescing guarantees a non-null description for code 23. Code 47
                    // uses the same resource without this guard.
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_site_internal_service_error) ?? "" };
                case "unable_to_load_patron_holds":
                case "24":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_load_patron_holds) };
                case "unable_to_load_patron_checkouts":
                case "25":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_load_patron_checkouts) };
                case "unable_to_update_patron_record":
                case "26":
                    // Joins two resources with ". ": the update-failure sentence followed by the
                    // PIN old/new match sentence. Every failure under code 26 is therefore shown
                    // with the PIN explanation appended.
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_update_patron_record) + ". " + GetLocalizedString(Resource.String.message_retriever_pin_old_new_match) };
                case "unable_to_modify_hold":
                case "27":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_modify_hold) };
                case "unable_to_delete_hold":
                case "28":
                    // Every branch of the inner switch overwrites this value, so the empty initial
                    // value is never returned.
                    var fallback = string.Empty;
                    // SiteCategory is read on each call rather than once at construction, so the
                    // wording follows whatever value the settings object holds at the moment of
                    // the lookup.
                    switch (_settings.SiteCategory)
                    {
                        case Innovative.MyLibrary.Domain.Model.Services.SiteCategory.University:
                            fallback = GetLocalizedString(Resource.String.message_retriever_unable_to_cancel_hold_university_user);
                            break;
                        case Innovative.MyLibrary.Domain.Model.Services.SiteCategory.Public:
                            fallback = GetLocalizedString(Resource.String.message_retriever_unable_to_cancel_hold_public_user);
                            break;
                        // Any category other than Public, including values not listed here, gets
                        // the university wording, the same text as the University branch.
                        default:
                            fallback = GetLocalizedString(Resource.String.message_retriever_unable_to_cancel_hold_university_user);
                            break;
                    }
                    return new LocalizedErrorMessage { ErrorDescription = fallback };
                case "unable_to_load_patron_fines":
                case "29":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_load_patron_fines) };
                case "not_authorized":
                case "30":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_not_authorized) };
                case "site_header_required":
                case "31":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_site_header_required) };
                case "site_id_not_found":
                case "32":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_site_id_not_found) };
                case "site_id_not_numeric":
                case "33":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_site_id_not_numeric) };
                case "validation_error":
                case "34":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_validation_error) };
                case "unknown_settings_host":
                case "35":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unknown_settings_host) };
                case "unable_to_place_hold":
                case "36":
                    return new LocalizedErrorMessage { ErrorDescription = string.Format(GetLocalizedString(Resource.String.message_retriever_unable_to_place_hold)) };
                case "invalid_email":
                case "37":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_invalid_email) };
                case "unknown_agent_error":
                case "38":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unknown_agent_error) };
                case "unable_to_checkout":
                case "39":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_checkout) };
                case "unknown_evendor":
                case "40":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unknown_evendor) };
                case "evendor_timeout":
                case "41":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_evendor_timeout) };
                case "evendor_internal_server_error":
                case "42":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_evendor_internal_server_error) };
                case "not_found_by_evendor":
                case "43":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_not_found_by_vendor) };
                case "forbidden":
                case "44":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_forbidden) };
                case "not_found":
                case "45":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_not_found) };
                case "method_not_allowed":
                case "46":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_method_not_allowed) };
                case "internal_service_error":
                case "47":
                    // Code 47 shares its text with code 23 (site_internal_service_error) but
                    // differs in two ways: it sets IsAlert, and it has no "" fallback when the
                    // resource lookup yields null.
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_site_internal_service_error), IsAlert = true };
                case "site_settings_error":
                case "48":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_site_settings_error) };
                case "unable_to_renew_checkout":
                case "49":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_unable_to_renew_checkout) };
                case "max_renewals_reached":
                case "50":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_reached_max_renewals) };
                case "too_soon_to_renew":
                case "51":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_too_soon_to_renew) };
                case "renew_not_allowed":
                case "52":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_renew_not_allowed) };
                case "no_parentdetails_returned_from_site_agent":
                case "53":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_no_parentdetails_returned_from_site_agent) };
                case "evendor_circ_info_error":
                case "54":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_evendor_circ_info_error) };
                case "no_items_requestable_request_denied":
                case "55":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_no_items_requestable_request_denied) };
                // From here on, codes 60 to 96 have only numeric forms. Numbers missing from the
                // switch, such as 56–59, 61–64, 72 and 76–91, reach the default branch and show
                // the caller's message or the generic text.
                case "60":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_null_object_returned_from_site_api) };
                case "65":
                    // Codes 65–70 and 73 fill only ErrorTitle and set the description to an
                    // explicit "" rather than leaving it null, so consumers can read the
                    // description without a null check.
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.alert_pinTitle), ErrorDescription = "" };
                case "66":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.alert_barcode_is_too_long_title), ErrorDescription = "" };
                case "67":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.alert_barcode_not_unique_title), ErrorDescription = "" };
                case "68":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.alert_birthday_invalid_title), ErrorDescription = "" };
                case "69":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.alert_email_too_long_title), ErrorDescription = "" };
                case "70":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_error_70_title), ErrorDescription = "" };
                case "71":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_error_71_title), ErrorDescription = GetLocalizedString(Resource.String.message_retriever_error_71_description) };
                case "73":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_error_73_title), ErrorDescription = "" };
                case "74":
                    // Codes 74 and 75 and the symbolic pin_unable_to_change return identical title
                    // and description resources, so callers cannot tell these three apart from the
                    // result.
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.account_editmyaccount_alert_username_or_email_empty_title), ErrorDescription = GetLocalizedString(Resource.String.account_editmyaccount_alert_username_or_email_empty_description) };
                case "75":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.account_editmyaccount_alert_username_or_email_empty_title), ErrorDescription = GetLocalizedString(Resource.String.account_editmyaccount_alert_username_or_email_empty_description) };
                case "pin_unable_to_change":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.account_editmyaccount_alert_username_or_email_empty_title), ErrorDescription = GetLocalizedString(Resource.String.account_editmyaccount_alert_username_or_email_empty_description) };
                case "92":
                    // Codes 92–96 set both a title and IsAlert. Codes 92–95 share the
                    // item-not-found description and differ only in their titles, while 96 has its
                    // own recall description.
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_item_not_found_title), ErrorDescription = GetLocalizedString(Resource.String.message_retriever_item_not_found_description), IsAlert = true };
                case "93":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_item_not_available_title), ErrorDescription = GetLocalizedString(Resource.String.message_retriever_item_not_found_description), IsAlert = true };
                case "94":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_item_not_unique_title), ErrorDescription = GetLocalizedString(Resource.String.message_retriever_item_not_found_description), IsAlert = true };
                case "95":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_item_not_valid_for_request_title), ErrorDescription = GetLocalizedString(Resource.String.message_retriever_item_not_found_description), IsAlert = true };
                case "96":
                    return new LocalizedErrorMessage { ErrorTitle = GetLocalizedString(Resource.String.message_retriever_item_already_recalled_title), ErrorDescription = GetLocalizedString(Resource.String.message_retriever_item_already_recalled_description), IsAlert = true };
                // The remaining named cases have no numeric alias and match only these lowercase
                // strings, after the input has been lowercased.
                case "refresh_token_expired":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_refresh_token_expired) };
                case "no_internet":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.loader_no_internet) };
                case "kw_cannot_connect":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.message_retriever_kindlecannotconnect) };
                case "checkin_badrequest":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.checkin_bad_request) };
                case "checkin_notfound":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.checkin_not_found) };
                case "checkin_methodnotallowed":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.checkin_method_not_allowed) };
                case "checkin_internalservererror":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.checkin_internal_server_error) };
                case "gateway_timeout_exception":
                    return new LocalizedErrorMessage { ErrorDescription = GetLocalizedString(Resource.String.error_gateway_timeout) };
                // An unknown code keeps the caller's message when it has visible text. Example:
                // code "999" with message "Server busy" yields "Server busy", while code "999"
                // with a null or blank message yields the generic unable-to-connect text.
                default:
                    return new LocalizedErrorMessage { ErrorDescription = ReturnDefaultMessage(message) };
            }
        }

        /// <summary>
        /// Returns the given message when it has any non-whitespace character, otherwise the
        /// generic resource. IsNullOrWhiteSpace means "", "   " and null all count as absent. The
        /// method is static, so it cannot use the instance's settings.
        /// </summary>
        private static string ReturnDefaultMessage(string message = null)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                return message;
            }
            return GetLocalizedString(Resource.String.message_retriever_unable_to_connect);
        }

        /// <summary>
        /// Resolves the generated resource id through the application-wide Context rather than an
        /// Activity, so it works from any caller and returns text for the app's current locale.
        /// Android's GetString throws Resources.NotFoundException for an id that does not name a
        /// string resource.
        /// </summary>
        private static string GetLocalizedString(int resourceId)
        {
            return Application.Context.GetString(resourceId);
        }
    }
}
