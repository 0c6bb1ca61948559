// Stand-in for novaPDF's COM API interops novapiLib90, novapiLib10 and novapiLib11 (a printer driver; not served here): the options interfaces and their COM classes; the driver is not installed here, so creating a class fails as COM does, and an empty or placeholder licence key is refused.
using System;
using System.Runtime.InteropServices;

namespace novapiLib
{
    /// <summary>The options of the novaPDF driver, the same in every version's interop.</summary>
    public interface INovaPdfOptions
    {
        void Initialize(string p_wsPrinterName, string p_wsLicenseKey);

        void SetOptionString(int p_nOption, string p_wsValue);

        void SetOptionLong(int p_nOption, int p_nValue);

        void SetOptionBool(int p_nOption, int p_bValue);

        void LoadProfile(string p_wsProfileId);

        void AddProfile(string p_wsProfileName, int p_bPublicProfile, out string p_pwsNewProfileId);

        void SaveProfile();

        void DisableActionType(int p_nActionType);

        void SetActiveProfile(string p_wsProfileId);

        void RegisterNovaEvent(string p_wsEventName);

        void DeleteProfile(string p_wsProfileId);

        void WaitForNovaEvent(int p_nMilliseconds, out int p_bTimeout);
    }

    /// <summary>The COM class of the novaPDF driver, which is not installed here: creating it fails as COM does for an unregistered class.</summary>
    public abstract class NovaPdfOptionsClass : INovaPdfOptions
    {
        // REGDB_E_CLASSNOTREG: the class is not registered.
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        protected NovaPdfOptionsClass()
        {
            throw new COMException("Class not registered (novaPDF is not installed).", REGDB_E_CLASSNOTREG);
        }

        /// <summary>novaPDF refuses an empty or placeholder licence key.</summary>
        public void Initialize(string p_wsPrinterName, string p_wsLicenseKey)
        {
            if (string.IsNullOrWhiteSpace(p_wsLicenseKey) || p_wsLicenseKey.StartsWith("<", StringComparison.Ordinal))
            {
                throw new COMException("novaPDF: invalid licence key.");
            }
        }

        public void SetOptionString(int p_nOption, string p_wsValue) => throw new NotSupportedException();

        public void SetOptionLong(int p_nOption, int p_nValue) => throw new NotSupportedException();

        public void SetOptionBool(int p_nOption, int p_bValue) => throw new NotSupportedException();

        public void DisableActionType(int p_nActionType) => throw new NotSupportedException();

        public void LoadProfile(string p_wsProfileId) => throw new NotSupportedException();

        public void AddProfile(string p_wsProfileName, int p_bPublicProfile, out string p_pwsNewProfileId) => throw new NotSupportedException();

        public void SaveProfile() => throw new NotSupportedException();

        public void SetActiveProfile(string p_wsProfileId) => throw new NotSupportedException();

        public void DeleteProfile(string p_wsProfileId) => throw new NotSupportedException();

        public void RegisterNovaEvent(string p_wsEventName) => throw new NotSupportedException();

        public void WaitForNovaEvent(int p_nMilliseconds, out int p_bTimeout) => throw new NotSupportedException();
    }
}

namespace novapiLib90
{
    public interface NovaPdfOptions90 : novapiLib.INovaPdfOptions
    {
    }

    public class NovaPdfOptions90Class : novapiLib.NovaPdfOptionsClass, NovaPdfOptions90
    {
    }
}

namespace novapiLib10
{
    public interface NovaPdfOptions10 : novapiLib.INovaPdfOptions
    {
    }

    public class NovaPdfOptions10Class : novapiLib.NovaPdfOptionsClass, NovaPdfOptions10
    {
    }
}

namespace novapiLib11
{
    public interface NovaPdfOptions11 : novapiLib.INovaPdfOptions
    {
    }

    public class NovaPdfOptions11Class : novapiLib.NovaPdfOptionsClass, NovaPdfOptions11
    {
    }
}
