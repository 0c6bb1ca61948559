/*
 * A snapshot image held as raw bytes, together with its file name.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class SnapshotSummary
    {
        public string Filename { get; set; }

        public byte[] Snapshot { get; set; }
    }
}
