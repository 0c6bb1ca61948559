/*
 * Fills an IssueAttachmentsViewModel with two pending attachments, one idle and one partway
 * through transfer, plus one uploaded attachment. It also raises the upload-in-progress flag, so
 * each attachment state appears in a single preview.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignIssueAttachmentsViewModel : IssueAttachmentsViewModel
    {
        public DesignIssueAttachmentsViewModel()
        {
            PendingAttachments.Add(new PendingAttachmentViewModel("C:\\Users\\Me\\My image describing inaccurately the problem.png")
            {
                FileLength = 1587789
            });

            // 14002 of 157045 bytes uploaded is about 9 percent, which gives a partly filled
            // progress display.
            PendingAttachments.Add(new PendingAttachmentViewModel("C:\\Users\\Me\\My image describing ACCURATELY the problem.png")
            {
                FileLength = 157045,
                TotalUploaded = 14002,
                IsFileTransferInProgress = true
            });

            Attachments.Add(new AttachmentViewModel
            {
                Id = 1,
                Name = "My uploaded file.png",
                Size = 157998,
                Url = "https://cdn.files.example/myuploadedfile.png"
            });

            // Set last, after both collections are filled.
            IsUploadInProgress = true;
        }
    }
}
