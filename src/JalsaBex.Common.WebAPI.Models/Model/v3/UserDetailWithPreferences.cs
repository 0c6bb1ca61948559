using System;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    /// <summary>
    /// User detail plus profile and display preferences. TimeZoneId and TimeZoneNameIana are
    /// separate strings that nothing here keeps consistent. DateFormat and DateFormatCulture are
    /// plain strings, so this type does not enforce the listed values.
    /// </summary>
    public class UserDetailWithPreferences : UserDetail {
        /// <summary>
        /// Nullable, so absence reads null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? SignUpDate { get; set; }

        /// <summary>
        /// The title of the user e.g. 'Technologist'.
        /// </summary>
        public string UserTitle { get; set; }

        /// <summary>
        /// User current timezone identifier.
        /// </summary>
        public string TimeZoneId { get; set; }

        /// <summary>
        /// User current timezone identifier IANA.
        /// </summary>
        public string TimeZoneNameIana { get; set; }

        /// <summary>
        /// User preferred language.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Company of the user.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// The country code of the country the user is located in.
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Defines user's prefered date format independent of UI language. Supported formats: MM/DD/YYYY, YYYY/MM/DD, DD/MM/YYYY.
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// Defines the culture for dates and costs. Allowed values are  "en-US", "en-AU", "en-CA", "en-GB", "en-IN", "en-IE", "en-NZ", "en-ZA", "fr-FR", "fr-CA", "fr-BE", "es-ES", "es-MX", "es-US", "de-DE", "de-AT", "de-CH", "de-LU", "it-IT", "it-CH", "nl-NL", "nl-BE","en-NL", "pt-BR", "pt-PT", "sv-SE", "sv-FI", "tr-TR", "ru-RU", "ja-JP", "zn-CN".
        /// </summary>
        public string DateFormatCulture { get; set; }

        /// <summary>
        /// Indicates if workflow item notifications are enabled.
        /// </summary>
        public bool WorkflowItemsNotificationsDisabled { get; set; }
    }
}
