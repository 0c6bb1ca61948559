/*
 * Wraps the novaPDF calls the printer code uses: initializing with a printer name and license key,
 * and setting string, numeric and boolean options by option number. It also manages profiles and
 * registers and waits for named events. Booleans travel as int, and new profile ids and timeout
 * results come back through out parameters.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;

/// <summary>
/// The novaPDF options calls the printer makes, the same for every novaPDF API version.
/// </summary>
public interface IMyNovaPdfOptions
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
