using log4net;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Asks the Web API for the latest version of the add-in and hands it to the <see cref="UpdateInformationViewModel"/>.
/// </summary>
public class UpdateCheckService
{
    private static readonly ILog Logger = LogManager.GetLogger(typeof(UpdateCheckService));

    private readonly JalsaBexApiClient apiClient;
    private readonly AddinReferenceBase addinReference;
    private readonly UpdateInformationViewModel updateInformation;

    public UpdateCheckService(JalsaBexApiClient apiClient, AddinReferenceBase addinReference, UpdateInformationViewModel updateInformation)
    {
        this.apiClient = apiClient;
        this.addinReference = addinReference;
        this.updateInformation = updateInformation;
    }

    /// <summary>
    /// Checks for a newer version; a failed check is logged and never stops the caller.
    /// </summary>
    public async Task CheckForUpdates()
    {
        try
        {
            var latest = await apiClient.GetLatestProductVersion(addinReference.AddinType.ToString());
            updateInformation.SetLatestVersion(latest);
        }
        catch (Exception e)
        {
            Logger.Warn("The update check failed.", e);
        }
    }
}
