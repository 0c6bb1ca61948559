/*
 * Adapts the versioned novaPDF COM option classes to the one IMyNovaPdfOptions interface, so the
 * printer code can drive API 9, 10 or 11 the same way. Each wrapper creates its COM object in its
 * constructor and forwards every call to it unchanged, out parameters included.
 * NovaPdfOptionsWrapperFactory picks the wrapper from the major version detected at run time, and
 * NovaProxyException reports versions nothing here can handle.
 */
using System;
using System.Runtime.Serialization;
using novapiLib10;
using novapiLib11;
using novapiLib90;


namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{
    /// <summary>
    /// Thrown by NovaPdfOptionsWrapperFactory.Build and by SheetsPdfPrinter.GetNovaApiLicenceKey
    /// for unsupported API versions; the protected constructor lets the [Serializable] attribute
    /// round-trip it.
    /// </summary>
    [Serializable]
    public class NovaProxyException : Exception
    {
        public NovaProxyException()
        { }

        public NovaProxyException(string message) : base(message)
        { }

        public NovaProxyException(string message, Exception inner) : base(message, inner)
        { }

        protected NovaProxyException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        { }
    }

    /// <summary>
    /// Wrapper for API 10; the three wrappers differ only in the COM types they hold, so a method
    /// added to IMyNovaPdfOptions has to be added to each of them.
    /// </summary>
    public class NovaPdfOptions10Wrapper : IMyNovaPdfOptions
    {
        private readonly NovaPdfOptions10 instance;
        public NovaPdfOptions10Wrapper()
        {
            // Constructing the COM class needs the matching library registered; SheetsPdfPrinter
            // probes exactly this construction for a COMException to detect the installed version.
            instance = new NovaPdfOptions10Class();
        }
        /// <summary>
        /// SheetsPdfPrinter calls this first, with its printer name and the key for the same major
        /// version, before adding or loading a profile.
        /// </summary>
        public void Initialize(string p_wsPrinterName, string p_wsLicenseKey)
        {
            instance.Initialize(p_wsPrinterName, p_wsLicenseKey);
        }

        public void SetOptionString(int p_nOption, string p_wsValue)
        {
            instance.SetOptionString(p_nOption, p_wsValue);
        }

        public void LoadProfile(string p_wsProfileId)
        {
            instance.LoadProfile(p_wsProfileId);
        }

        /// <summary>
        /// Int arguments stand for booleans here as in the COM API: SheetsPdfPrinter passes 1 for a
        /// public profile, and the new profile id comes back through the out parameter.
        /// </summary>
        public void AddProfile(
            string p_wsProfileName,
            int p_bPublicProfile,
            out string p_pwsNewProfileId)
        {
            instance.AddProfile(p_wsProfileName, p_bPublicProfile, out p_pwsNewProfileId);
        }

        public void SaveProfile()
        {
            instance.SaveProfile();
        }

        public void DisableActionType(int p_nActionType)
        {
            instance.DisableActionType(p_nActionType);
        }

        public void SetActiveProfile(string p_wsProfileId)
        {
            instance.SetActiveProfile(p_wsProfileId);
        }

        public void RegisterNovaEvent(string p_wsEventName)
        {
            instance.RegisterNovaEvent(p_wsEventName);
        }

        public void DeleteProfile(string p_wsProfileId)
        {
            instance.DeleteProfile(p_wsProfileId);
        }

        /// <summary>
        /// Blocks up to p_nMilliseconds; SheetsPdfPrinter treats any nonzero p_bTimeout as a
        /// timeout.
        /// </summary>
        public void WaitForNovaEvent(int p_nMilliseconds, out int p_bTimeout)
        {
            instance.WaitForNovaEvent(p_nMilliseconds, out p_bTimeout);
        }

        /// <summary>
        /// Takes a numeric option code and an int value; SheetsPdfPrinter uses it for codes such as
        /// 101, 108 and 260.
        /// </summary>
        public void SetOptionLong(int p_nOption, int p_lValue)
        {
            instance.SetOptionLong(p_nOption, p_lValue);
        }

        public void SetOptionBool(int p_nOption, int p_bValue)
        {
            instance.SetOptionBool(p_nOption, p_bValue);
        }
    }

    /// <summary>
    /// Same forwarding as the API 10 wrapper, over the API 11 COM types.
    /// </summary>
    public class NovaPdfOptions11Wrapper : IMyNovaPdfOptions
    {
        private readonly NovaPdfOptions11 instance;
        public NovaPdfOptions11Wrapper()
        {
            instance = new NovaPdfOptions11Class();
        }
        public void Initialize(string p_wsPrinterName, string p_wsLicenseKey)
        {
            instance.Initialize(p_wsPrinterName, p_wsLicenseKey);
        }

        public void SetOptionString(int p_nOption, string p_wsValue)
        {
            instance.SetOptionString(p_nOption, p_wsValue);
        }

        public void LoadProfile(string p_wsProfileId)
        {
            instance.LoadProfile(p_wsProfileId);
        }

        public void AddProfile(
            string p_wsProfileName,
            int p_bPublicProfile,
            out string p_pwsNewProfileId)
        {
            instance.AddProfile(p_wsProfileName, p_bPublicProfile, out p_pwsNewProfileId);
        }

        public void SaveProfile()
        {
            instance.SaveProfile();
        }

        public void DisableActionType(int p_nActionType)
        {
            instance.DisableActionType(p_nActionType);
        }

        public void SetActiveProfile(string p_wsProfileId)
        {
            instance.SetActiveProfile(p_wsProfileId);
        }

        public void RegisterNovaEvent(string p_wsEventName)
        {
            instance.RegisterNovaEvent(p_wsEventName);
        }

        public void DeleteProfile(string p_wsProfileId)
        {
            instance.DeleteProfile(p_wsProfileId);
        }

        public void WaitForNovaEvent(int p_nMilliseconds, out int p_bTimeout)
        {
            instance.WaitForNovaEvent(p_nMilliseconds, out p_bTimeout);
        }

        public void SetOptionLong(int p_nOption, int p_lValue)
        {
            instance.SetOptionLong(p_nOption, p_lValue);
        }

        public void SetOptionBool(int p_nOption, int p_bValue)
        {
            instance.SetOptionBool(p_nOption, p_bValue);
        }
    }

    /// <summary>
    /// Same forwarding over the API 9 COM types; the factory maps major version 9 here.
    /// </summary>
    public class NovaPdfOptions90Wrapper : IMyNovaPdfOptions
    {
        private readonly NovaPdfOptions90 instance;
        public NovaPdfOptions90Wrapper()
        {
            instance = new NovaPdfOptions90Class();
        }
        public void Initialize(string p_wsPrinterName, string p_wsLicenseKey)
        {
            instance.Initialize(p_wsPrinterName, p_wsLicenseKey);
        }

        public void SetOptionString(int p_nOption, string p_wsValue)
        {
            instance.SetOptionString(p_nOption, p_wsValue);
        }

        public void LoadProfile(string p_wsProfileId)
        {
            instance.LoadProfile(p_wsProfileId);
        }

        public void AddProfile(
            string p_wsProfileName,
            int p_bPublicProfile,
            out string p_pwsNewProfileId)
        {
            instance.AddProfile(p_wsProfileName, p_bPublicProfile, out p_pwsNewProfileId);
        }

        public void SaveProfile()
        {
            instance.SaveProfile();
        }

        public void DisableActionType(int p_nActionType)
        {
            instance.DisableActionType(p_nActionType);
        }

        public void SetActiveProfile(string p_wsProfileId)
        {
            instance.SetActiveProfile(p_wsProfileId);
        }

        public void RegisterNovaEvent(string p_wsEventName)
        {
            instance.RegisterNovaEvent(p_wsEventName);
        }

        public void DeleteProfile(string p_wsProfileId)
        {
            instance.DeleteProfile(p_wsProfileId);
        }

        public void WaitForNovaEvent(int p_nMilliseconds, out int p_bTimeout)
        {
            instance.WaitForNovaEvent(p_nMilliseconds, out p_bTimeout);
        }

        public void SetOptionLong(int p_nOption, int p_lValue)
        {
            instance.SetOptionLong(p_nOption, p_lValue);
        }

        public void SetOptionBool(int p_nOption, int p_bValue)
        {
            instance.SetOptionBool(p_nOption, p_bValue);
        }
    }

    public static class NovaPdfOptionsWrapperFactory
    {
        public static IMyNovaPdfOptions Build(Version novaPdfApiVersion)
        {
            if (novaPdfApiVersion.Major == 9)
                return new NovaPdfOptions90Wrapper();

            if (novaPdfApiVersion.Major == 10)
                return new NovaPdfOptions10Wrapper();

            if (novaPdfApiVersion.Major == 11)
                return new NovaPdfOptions11Wrapper();

            throw new NovaProxyException($"The nova PDF API version: {novaPdfApiVersion} is not supported.");
        }
    }
}
