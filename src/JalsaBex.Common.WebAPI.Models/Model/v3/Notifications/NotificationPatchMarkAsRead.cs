/*
 * Request body holding a single flag for marking notifications as read.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notifications
{
    public class NotificationPatchMarkAsRead
    {
        public bool MarkAsRead { get; set; }
    }
}
