/*
 * Pairs a notification kind with its delivery frequency.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Notification
{
    public class NotificationPreference
    {
        public NotificationKind Kind { get; set; }

        public NotificationFrequency Frequency { get; set; }
    }
}
