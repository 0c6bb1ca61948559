namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The addresses of one deployment of the JalsaBex service.
/// </summary>
public class EnvironmentConfiguration
{
    public string UniqueId { get; set; }

    public string BaseWebAddress { get; set; }

    public string BaseWebApiAddress { get; set; }

    public string BaseIdentityServerAddress { get; set; }

    /// <summary>
    /// Address of the core permissions service; a format string that takes the data centre name.
    /// </summary>
    public string BaseCoreServiceAddress { get; set; }

    /// <summary>
    /// Shows only UniqueId, or null when it is unset.
    /// </summary>
    public override string ToString() => UniqueId;
}
