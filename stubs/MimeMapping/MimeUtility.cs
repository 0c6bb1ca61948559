// Stand-in for MimeMapping's MimeUtility (not served here): the MIME type of a file name, from a table of common extensions.
using System;
using System.Collections.Generic;

namespace MimeMapping
{
    public static class MimeUtility
    {
        private const string DefaultMimeType = "application/octet-stream";

        /// <summary>
        /// Only these few dozen extensions are known here. MimeMapping maps far more, so many file
        /// names it types give application/octet-stream in this stub.
        /// </summary>
        private static readonly Dictionary<string, string> TypesByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // Images
            { "png", "image/png" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "jpe", "image/jpeg" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "tif", "image/tiff" },
            { "tiff", "image/tiff" },
            { "ico", "image/x-icon" },
            { "svg", "image/svg+xml" },
            { "webp", "image/webp" },
            // Documents
            { "pdf", "application/pdf" },
            { "txt", "text/plain" },
            { "log", "text/plain" },
            { "csv", "text/csv" },
            { "htm", "text/html" },
            { "html", "text/html" },
            { "xml", "text/xml" },
            { "json", "application/json" },
            { "rtf", "application/rtf" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" },
            { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            // Archives
            { "zip", "application/zip" },
            { "7z", "application/x-7z-compressed" },
            { "rar", "application/vnd.rar" },
            { "gz", "application/gzip" },
            // BIM and CAD
            { "ifc", "application/x-step" },
            { "ifczip", "application/zip" },
            { "ifcxml", "application/xml" },
            { "bcf", "application/zip" },
            { "bcfzip", "application/zip" },
            { "dwg", "image/vnd.dwg" },
            { "dxf", "image/vnd.dxf" },
            // Media
            { "mp4", "video/mp4" },
            { "mov", "video/quicktime" },
            { "mp3", "audio/mpeg" },
            { "wav", "audio/wav" },
        };

        /// <summary>
        /// Returns the MIME type for the extension of <paramref name="file"/> (a file name or path, or a bare extension),
        /// or application/octet-stream when the extension is not known.
        /// </summary>
        public static string GetMimeMapping(string file)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            int nameStart = file.LastIndexOfAny(new[] { '/', '\\' }) + 1;
            int dot = file.LastIndexOf('.');
            string extension = dot >= nameStart ? file.Substring(dot + 1) : file.Substring(nameStart);

            return TypesByExtension.TryGetValue(extension, out var mimeType) ? mimeType : DefaultMimeType;
        }
    }
}
