using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class CreateRevitPublishTask : CreateIfcPublishTask
    {
        public CreateRevitPublishTask()
        {
            // Set here so that a new Revit task carries its type without the caller setting it.
            TaskType = TaskType.PublishRevit;
        }

        /// <summary>
        /// The sheets to publish as PDF and their file sets (JSON).
        /// </summary>
        public string SheetConfig { get; set; }
    }
}
