/*
 * Captures the active drawing's preview at the issue thumbnail size and returns it as PNG bytes.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using PriraTix.JalsaBex.Addins.Common.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
    public static class SnapshotHelper
    {
        public static byte[] GetViewImage(Document doc)
        {
            // A null document yields this empty array rather than throwing.
            var emptyiImage = Array.Empty<byte>();

            if (doc == null)
            {
                return emptyiImage;
            }

            var thumbnailSize = ViewpointHelper.GetIssueThumbnailSize();
            // Convert.ToUInt32 rounds fractional sizes and throws on negative ones.
            var pixelWidth = Convert.ToUInt32(thumbnailSize.Width);
            var pixelHeight = Convert.ToUInt32(thumbnailSize.Height);
            using (var capturedPreviewImage = doc.CapturePreviewImage(pixelWidth, pixelHeight))
            {
                using (var stream = new MemoryStream())
                {
                    // The image is encoded to PNG in memory and then copied out as a byte array.
                    capturedPreviewImage.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }
    }
}
