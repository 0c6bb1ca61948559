/*
 * Lists the fixed production and staging deployments and builds a configured deployment from
 * addresses supplied by the caller. GetEnvironmentById searches only the two fixed environments,
 * so the Configured id is never found there and throws.
 */
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// The deployments of the JalsaBex service the add-ins can sign in to.
/// </summary>
public static class EnvironmentHelper
{
    /// <summary>Id of the environment whose addresses come from the add-in's appSettings.</summary>
    public const string ConfiguredEnvironmentUniqueId = "Configured";

    /// <summary>
    /// BaseCoreServiceAddress is a composite format string with one {0} placeholder, not an address
    /// that can be used as it stands.
    /// </summary>
    public static EnvironmentConfiguration ProductionEnvironment { get; } = new()
    {
        UniqueId = "Production",
        BaseWebAddress = "https://app.jalsabex.example/",
        BaseWebApiAddress = "https://api.jalsabex.example/",
        BaseIdentityServerAddress = "https://identity.jalsabex.example/",
        BaseCoreServiceAddress = "https://core-{0}.jalsabex.example/"
    };

    public static EnvironmentConfiguration StagingEnvironment { get; } = new()
    {
        UniqueId = "Staging",
        BaseWebAddress = "https://app.staging.jalsabex.example/",
        BaseWebApiAddress = "https://api.staging.jalsabex.example/",
        BaseIdentityServerAddress = "https://identity.staging.jalsabex.example/",
        BaseCoreServiceAddress = "https://core-{0}.staging.jalsabex.example/"
    };

    /// <summary>Every environment, offered at sign-in in internal mode.</summary>
    public static ICollection<EnvironmentConfiguration> GetAllEnvironments() => new[] { ProductionEnvironment, StagingEnvironment };

    /// <summary>
    /// Matching ignores case, so "staging" returns StagingEnvironment; an unknown or null id throws
    /// ArgumentException instead of returning null.
    /// </summary>
    public static EnvironmentConfiguration GetEnvironmentById(string uniqueId) =>
        GetAllEnvironments().FirstOrDefault(e => string.Equals(e.UniqueId, uniqueId, StringComparison.OrdinalIgnoreCase))
        ?? throw new ArgumentException($"Unknown environment '{uniqueId}'.", nameof(uniqueId));

    /// <summary>
    /// Builds a new instance with the Configured id on each call, and stores the addresses exactly
    /// as given, with no trailing-slash checks.
    /// </summary>
    public static EnvironmentConfiguration GetConfiguredEnvironment(string baseWebAddress, string baseWebApiAddress, string baseIdentityServerAddress, string baseCoreServiceAddress) => new()
    {
        UniqueId = ConfiguredEnvironmentUniqueId,
        BaseWebAddress = baseWebAddress,
        BaseWebApiAddress = baseWebApiAddress,
        BaseIdentityServerAddress = baseIdentityServerAddress,
        BaseCoreServiceAddress = baseCoreServiceAddress
    };
}
