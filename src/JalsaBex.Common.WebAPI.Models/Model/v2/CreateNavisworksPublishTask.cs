/*
 * IFC publish task input whose constructor presets the task type to Navisworks publishing; the
 * public setter can still change it.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class CreateNavisworksPublishTask : CreateIfcPublishTask
    {
        public CreateNavisworksPublishTask()
        {
            TaskType = TaskType.PublishNavisworks;
        }
    }
}
