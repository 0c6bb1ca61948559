/*
 * Extends the v2 user detail with profile and locale preferences: sign-up date, title, two time
 * zone identifiers, language, company, country code, date formats, and a flag that disables
 * workflow item notifications.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using System;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class UserDetailWithPreferences : UserDetail
    {
        public DateTime? SignUpDate { get; set; }
        public string UserTitle { get; set; }
        public string TimeZoneId { get; set; }
        public string TimeZoneNameIana { get; set; }
        public string Language { get; set; }
        public string Company { get; set; }
        public string CountryCode { get; set; }
        public string DateFormat { get; set; }
        public string DateFormatCulture { get; set; }
        public bool WorkflowItemsNotificationsDisabled { get; set; }
    }
}
