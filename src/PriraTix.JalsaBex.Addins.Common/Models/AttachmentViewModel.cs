/*
 * View model carrying an attachment's id, name, size and URL.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class AttachmentViewModel : ViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public string Url { get; set; }
    }
}
