/*
 * Identifies only a hub, by its key, with no project.
 */
namespace PriraTix.JalsaBex.Addins.Common.Utils;

public class HubApiContext
{
    public HubApiContext(string hubKey)
    {
        HubKey = hubKey;
    }

    public string HubKey { get; }
}
