/*
 * Immutable choice of how one IFC file is uploaded. It is sent either as a new model, optionally
 * moved into ModelFolderId, or as a revision of the model given by ParentModelId. The label list
 * is stored by reference.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using System.Collections.Generic;


namespace PriraTix.JalsaBex.Addins.Common.Publishing
{
    public class IfcUploadSettings
    {
        public IfcUploadOption UploadMode { get; }
        public int? ModelFolderId { get; }
        public int? ParentModelId { get; }
        public List<int> LabelIds { get; }

        public IfcUploadSettings(IfcUploadOption uploadMode, List<int> labelIds, int? modelFolderId, int? parentModelId = null)
        {
            UploadMode = uploadMode;
            LabelIds = labelIds;
            ModelFolderId = modelFolderId;
            ParentModelId = parentModelId;
        }
    }
}
