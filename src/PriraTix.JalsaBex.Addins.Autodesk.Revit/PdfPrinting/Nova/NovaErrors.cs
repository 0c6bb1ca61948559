/*
 * Holds numeric error codes for the novaPDF API, one named constant per condition, next to the
 * facility number FACILITY_NOVA. The class only declares values; it converts and matches nothing.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{
    public static class NovaErrors
    {
        /// <summary>
        /// Declared static readonly rather than const, so these values are read at run time and
        /// cannot serve as case labels in a switch.
        /// </summary>
        public static readonly int FACILITY_NOVA = 21978;

        /// <summary>
        /// Stored as long because every code exceeds int.MaxValue (2147483647); a signed int
        /// HResult holding the same 32 bits is negative, so comparing against one needs an unsigned
        /// conversion such as (uint)hr first.
        /// </summary>
        public static readonly long NV_NOT_INITIALIZED = 3587833857;
        public static readonly long NV_INVALID_OPTION = 3587833860;
        public static readonly long NV_WRONG_OPTION_TYPE = 3587833861;
        public static readonly long NV_UNKNOWN_PROFILE = 3587833864;
        public static readonly long NV_NO_MORE_PROFILES = 3587833866;
        public static readonly long NV_ENUM_NOT_INIT = 3587833867;
        public static readonly long NV_NODEFAULT_PRINTER = 3587833876;
        public static readonly long NV_NOT_REGISTERED = 3587833877;
        public static readonly long NV_INVALID_BOOKMARK_DEF = 3587833878;
        public static readonly long NV_INVALID_PRINTER_NAME = 3587833880;
        public static readonly long NV_NOT_A_NOVAPDF_PRINTER = 3587833881;
        public static readonly long NV_PUBLIC_PROFILE = 3587833888;
        public static readonly long NV_INVALID_WATERMARK_IMG = 3587833889;
        public static readonly long NV_INVALID_WATERMARK_TXT = 3587833890;
        public static readonly long NV_INVALID_ACTION = 3587833905;
        public static readonly long NV_ERROR_DELETE_PRINTER = 3587833893;
        public static readonly long NV_PROFILE_ERROR = 3587833895;
        public static readonly long NV_NO_ACTIVE_PROFILE = 3587833896;
        public static readonly long NV_NO_PROFILE = 3587833897;
        public static readonly long NV_SERVICE_ERROR = 3587833898;
        public static readonly long NV_PROFILE_SAVE_ERROR = 3587833899;
        public static readonly long NV_PROFILE_DELETE_ERROR = 3587833900;
        public static readonly long NV_INVALID_LAYOUT = 3587833901;
        public static readonly long NV_INVALID_EMAIL = 3587833902;
        public static readonly long NV_INVALID_RECIPIENT = 3587833903;
        public static readonly long NV_INVALID_LICENSE = 3587833904;
    }
}
