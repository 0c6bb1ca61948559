/*
 * Declares the ntdll RtlGetVersion call and the sequential Unicode struct it fills; the assembly
 * can read only the major and minor version fields.
 */
using System.Runtime.InteropServices;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public static class SafeNativeMethods
{
    [DllImport("ntdll.dll", SetLastError = true)]
    internal static extern uint RtlGetVersion(out OsVersionInfo versionInformation);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct OsVersionInfo
    {

        /// <summary>
        /// Field order and types must match the native layout because the struct is marshaled
        /// sequentially.
        /// </summary>
        private readonly uint OsVersionInfoSize;
        internal readonly uint MajorVersion;
        internal readonly uint MinorVersion;
        private readonly uint BuildNumber;
        private readonly uint PlatformId;

        /// <summary>
        /// Marshaled inline as a fixed 128-character buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        private readonly string CSDVersion;
    }
}
