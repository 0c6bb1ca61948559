using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

/// <summary>
/// The installed version of the add-in and, once checked, the latest one the service offers.
/// </summary>
public class UpdateInformationViewModel : ViewModel
{
    private ProductVersionInformation latest;

    public UpdateInformationViewModel(AddinReferenceBase addinReference)
    {
        // Throws if BaseAssemblyVersion is not a parsable version string.
        CurrentVersion = new Version(addinReference.BaseAssemblyVersion);
    }

    public Version CurrentVersion { get; }

    public string LatestVersion => latest?.LatestVersion;

    public string DownloadUrl => latest?.DownloadUrl;

    public string Message => latest?.Message;

    /// <summary>
    /// False before SetLatestVersion, and for a null or unparsable version. The comparison is
    /// numeric per component, so 2.10.0 is newer than 2.9.5, and "1.2" counts as older than
    /// "1.2.0".
    /// </summary>
    public bool IsUpdateAvailable => IsNewerThanCurrent(latest?.LatestVersion);

    /// <summary>The installed version is older than the oldest one the service still accepts.</summary>
    public bool IsUpdateRequired => IsNewerThanCurrent(latest?.MinimumCompatibleVersion);

    public void SetLatestVersion(ProductVersionInformation information)
    {
        // Passing null resets everything to unknown. Every property here derives from this field,
        // so each needs its own notice.
        latest = information;
        OnPropertyChanged(nameof(LatestVersion));
        OnPropertyChanged(nameof(DownloadUrl));
        OnPropertyChanged(nameof(Message));
        OnPropertyChanged(nameof(IsUpdateAvailable));
        OnPropertyChanged(nameof(IsUpdateRequired));
    }

    private bool IsNewerThanCurrent(string version) => Version.TryParse(version, out var parsed) && parsed > CurrentVersion;
}
