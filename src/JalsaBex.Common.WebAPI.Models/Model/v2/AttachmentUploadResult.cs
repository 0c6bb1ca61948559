/*
 * Adds to an upload result the uploaded file's name and the attachment it created.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class AttachmentUploadResult : UploadResult
    {
        public string FileName { get; set; }

        public Attachment CreatedAttachment { get; set; }
    }
}
