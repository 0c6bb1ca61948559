using System.Drawing;
using System.IO;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using Xunit;

namespace JalsaBex.AutoCad.Tests
{
    // The viewpoint that AutoCadInformationProvider fills is a WPF view model (not in Mono): its snapshot is tested here.
    [Collection("AutoCAD document")]
    public class SnapshotTests
    {
        [Fact]
        public void The_snapshot_of_the_drawing_is_a_png_of_the_issue_thumbnail_size()
        {
            var png = SnapshotHelper.GetViewImage(Drawing.Open());

            using (var image = Image.FromStream(new MemoryStream(png)))
            {
                // The snapshot is always 1024 by 768, the issue thumbnail size.
                Assert.Equal(new Size(1024, 768), image.Size);
            }
        }

        [Fact]
        public void Without_a_drawing_the_snapshot_is_empty()
        {
            // No document gives an empty array, not null.
            Assert.Empty(SnapshotHelper.GetViewImage(null));
        }
    }
}
