/*
 * Immutable response carrying notification type names, and the constructor stores the given array
 * reference as is, without copying it.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notifications
{
    public class NotificationTypesListResponse
    {
        public NotificationTypesListResponse(string[] typeNames)
        {
            TypeNames = typeNames;
        }

        public string[] TypeNames { get; }
    }
}
