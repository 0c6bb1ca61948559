namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Maps the Azure region of a hub to the name of the data centre that serves it.
/// </summary>
public static class RegionHelper
{
    private static readonly Dictionary<string, string> DataCenters = new(StringComparer.OrdinalIgnoreCase)
    {
        ["canadacentral"] = "ca",
        ["canadaeast"] = "ca",
        ["eastus"] = "us",
        ["eastus2"] = "us",
        ["westus"] = "us",
        ["centralus"] = "us",
        ["westeurope"] = "eu",
        ["northeurope"] = "eu",
        ["uksouth"] = "uk",
        ["australiaeast"] = "au",
    };

    public static string GetDataCenterName(string azureRegionName)
    {
        // Spaces are dropped and the lookup ignores case, so "East US 2" gives "us". An unknown
        // "Japan East" comes back as "japaneast". A null name throws.
        var region = azureRegionName.Replace(" ", string.Empty);
        return DataCenters.TryGetValue(region, out var dataCenter) ? dataCenter : region.ToLowerInvariant();
    }
}
