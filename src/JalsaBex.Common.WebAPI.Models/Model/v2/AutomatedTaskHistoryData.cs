/*
 * A history entry of an automated task: a GUID string and a message.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class AutomatedTaskHistoryData
    {
        public string Guid { get; set; }

        public string Message { get; set; }
    }
}
