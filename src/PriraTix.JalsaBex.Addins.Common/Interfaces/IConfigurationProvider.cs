/*
 * Exposes the retry limit, login switches, OAuth client id and the active environment, which can
 * be replaced or reset to the configured one.
 */
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IConfigurationProvider
{
    int MaxNbRetriesOn429 { get; }

    bool UseWebApiLogin { get; }

    bool UseConfiguredEnvironment { get; }

    EnvironmentConfiguration ActiveEnvironment { get; }

    string OAuthClientId { get; }

    void SetEnvironment(EnvironmentConfiguration environment);

    void SetEnvironmentToConfigured();
}
