/*
 * Re-encodes an image as a JPEG at quality 60 and 72 DPI into a new memory stream. The work is
 * done on a Bitmap copy, so the caller's image is not modified, and the caller owns and must
 * dispose the returned stream.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
	public static class ImageCompressor
	{
		public static MemoryStream CompressImage(System.Drawing.Image image)
		{
			using var bitmap = new System.Drawing.Bitmap(image);

			bitmap.SetResolution(72.0f, 72.0f);
			var imageEncoder = GetEncoder(ImageFormat.Jpeg);
			var myEncoderParameters = new EncoderParameters(1);
			var myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 60L);
			myEncoderParameters.Param[0] = myEncoderParameter;
			var compressedMemoryStream = new MemoryStream();
			bitmap.Save(compressedMemoryStream, imageEncoder, myEncoderParameters);
			return compressedMemoryStream;
		}

		private static ImageCodecInfo GetEncoder(ImageFormat format)
		{
			var codecs = ImageCodecInfo.GetImageDecoders();
			// Picks the first codec whose format GUID matches, or null when none does.
			return codecs.FirstOrDefault(codec => codec.FormatID == format.Guid);
		}
	}
}
