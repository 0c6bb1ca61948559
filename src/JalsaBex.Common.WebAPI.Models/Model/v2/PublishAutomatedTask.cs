/*
 * An automated task together with the details of its publish configuration.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class PublishAutomatedTask : AutomatedTask
    {
        public PublishTaskDetail PublishTask { get; set; }
    }
}
