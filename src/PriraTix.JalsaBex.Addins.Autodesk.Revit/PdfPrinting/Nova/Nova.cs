using Microsoft.Win32.SafeHandles;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;

public enum ActionFailType
{
    /// <summary>
    /// CONTINUE is 0 and so is the default value of ActionFailType.
    /// </summary>
    NOVA_ACTION_FAIL_CONTINUE = 0,
    NOVA_ACTION_FAIL_STOP = 1
}

public enum ActionType
{
    /// <summary>
    /// Numbering starts at 1, so default(ActionType), which is 0, matches no named member.
    /// </summary>
    NOVA_ACTION_COPY = 1,
    NOVA_ACTION_DELETE = 2,
    NOVA_ACTION_EMAILMAPI = 3,
    NOVA_ACTION_EMAILSMTP = 4,
    NOVA_ACTION_GENERATEPDF = 5,
    NOVA_ACTION_OPEN = 6,
    NOVA_ACTION_RUN = 7,
    NOVA_ACTION_FTP = 8,
    NOVA_ACTION_SFTP = 9,
}

public enum BorderPosition
{
    /// <summary>
    /// NEUTRAL is 0, the value an unset BorderPosition takes.
    /// </summary>
    BORDER_POSITION_NEUTRAL = 0,
    BORDER_POSITION_INTERIOR = 1,
    BORDER_POSITION_EXTERIOR = 2
}

public enum BorderStyle
{
    BORDER_STYLE_SOLID = 0,
    BORDER_STYLE_DASHED = 1
}

public enum CertificateType
{
    CERTIFICATE_TYPE_USER = 0,
    CERTIFICATE_TYPE_SYSTEM = 1,
    CERTIFICATE_TYPE_FILE = 2
}

public enum CompressionMethod
{
    COMPRESS_METHOD_ZIP = 0,
    COMPRESS_METHOD_JPEG = 1
}

public enum CopyrightType
{
    COPYRIGHT_TYPE_UNKNOWN = 0,
    COPYRIGHT_TYPE_COPYRIGHTED = 1,
    COPYRIGHT_TYPE_PUBLICDOMAIN = 2,
}

public enum Dither
{
    DITHER_FS = 0,
    DITHER_BAYER4 = 1,
    DITHER_BAYER8 = 2,
    DITHER_ORDER6 = 3,
    DITHER_ORDER8 = 4,
    DITHER_ORDER16 = 5
}

public enum DownsampleFilter
{
    DOWNSAMPLE_FILTER_BOX = 0,
    DOWNSAMPLE_FILTER_BILINEAR = 1,
    DOWNSAMPLE_FILTER_BSPLINE = 2,
    DOWNSAMPLE_FILTER_BICUBIC = 3,
    DOWNSAMPLE_FILTER_CATMULLROM = 4,
    DOWNSAMPLE_FILTER_LANCZOS3 = 5
}

public enum FileSizeType
{
    NOVA_ACTION_FILESIZE_MB = 0,
    NOVA_ACTION_FILESIZE_GB = 1
}

public enum FontType
{
    NOVA_FONTTYPE_TRUETYPE = 0,
    NOVA_FONTTYPE_TYPE1 = 1,
    NOVA_FONTTYPE_OT_TRUETYPE = 2,
    NOVA_FONTTYPE_OT_TYPE1 = 3
}

public enum FullScreenMode
{
    FULLSCREEN_VIEWERDEF = 0,
    FULLSCREEN_NONE = 1,
    FULLSCREEN_BOOKMARKS = 2,
    FULLSCREEN_PAGES = 3,
    FULLSCREEN_LAYERS = 4
}

public enum ImageConversionType
{
    CONVERT_GRAYSCALE = 0,
    CONVERT_MONOCHROME = 1
}

public enum LocationType
{
    /// <summary>
    /// Numbering starts at 1, so default(LocationType), which is 0, matches no named member.
    /// </summary>
    LOCATION_TYPE_LOCAL = 1,
    LOCATION_TYPE_SERVER = 2
}
