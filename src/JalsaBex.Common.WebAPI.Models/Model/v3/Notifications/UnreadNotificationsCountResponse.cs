/*
 * Immutable response holding the number of unread notifications, set once through the constructor.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notifications
{
    public class UnreadNotificationsCountResponse
    {
        public UnreadNotificationsCountResponse(int unreadCount)
        {
            UnreadCount = unreadCount;
        }

        public int UnreadCount { get; }
    }
}
