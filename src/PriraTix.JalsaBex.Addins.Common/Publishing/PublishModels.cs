/*
 * Data holders for publishing. A batch request pairs a publish context with the IFC files to send,
 * and each file carries its own upload settings. Each upload yields a result naming the file and
 * the model id, which is null when the result is built without one.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Addins.Common.Publishing
{
    public class BatchPublishRequest
    {
        public JalsaBexPublishContext PublishContext { get; }
        public IEnumerable<PublishableIfc> IfcListToPublish { get; }

        public BatchPublishRequest(JalsaBexPublishContext publishContext, IEnumerable<PublishableIfc> ifcListToPublish)
        {
            PublishContext = publishContext;
            IfcListToPublish = ifcListToPublish;
        }
    }

    public class IfcUploadResult : WithExceptionInfoBase
    {
        public IfcFileInfo IfcFileInfo { get; }
        public int? ProjectModelId { get; }

        public IfcUploadResult(IfcFileInfo ifcFileInfo, int? projectModelId = null)
        {
            IfcFileInfo = ifcFileInfo;
            ProjectModelId = projectModelId;
        }
    }

    public class PublishableIfc
    {
        public IfcFileInfo IfcFileInfo { get; }
        public IfcUploadSettings PublishSettings { get; }

        public PublishableIfc(IfcFileInfo ifcFileInfo, IfcUploadSettings publishSettings)
        {
            IfcFileInfo = ifcFileInfo;
            PublishSettings = publishSettings;
        }
    }
}
