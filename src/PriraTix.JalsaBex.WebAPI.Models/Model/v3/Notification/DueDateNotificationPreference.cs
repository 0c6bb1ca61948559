/*
 * Holds how many days before a due date to notify on the web and by email, and both values are
 * nullable.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Notification
{
    public class DueDateNotificationPreference
    {
        public int? DaysBeforeForWeb { get; set; }

        public int? DaysBeforeForEmail { get; set; }
    }
}
