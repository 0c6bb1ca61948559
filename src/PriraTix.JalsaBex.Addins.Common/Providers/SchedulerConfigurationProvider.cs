/*
 * Chooses the environment for scheduler runs once, at construction, from the command-line options.
 * The configured-environment id selects the addresses from settings. An empty or missing id
 * selects production. Any other id is looked up by EnvironmentHelper.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Utils;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class SchedulerConfigurationProvider : CommonConfigurationProvider
    {
        public SchedulerConfigurationProvider(AddinReferenceBase addinReference)
            : base(addinReference)
        {
            // The ?. yields a null id when the options cannot be parsed, which then falls through
            // to production.
            var environmentId = CommandLineParser.Default.ParseCommonOptions()?.EnvironmentId;
            if (environmentId == EnvironmentHelper.ConfiguredEnvironmentUniqueId)
            {
                SetEnvironmentToConfigured();
                return;
            }
            EnvironmentConfiguration environment = string.IsNullOrEmpty(environmentId) 
                ? EnvironmentHelper.ProductionEnvironment
                : EnvironmentHelper.GetEnvironmentById(environmentId);
            SetEnvironment(environment);
        }
    }
}
