/*
 * Reads add-in settings from the configuration file that belongs to the add-in assembly's
 * location, and holds the environment the add-in talks to. Each setting property calls the base
 * getter on every access, so nothing is cached here. ActiveEnvironment stays null until
 * SetEnvironment or SetEnvironmentToConfigured runs.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.AppConfiguration;
using System.Configuration;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class CommonConfigurationProvider : ConfigurationProviderBase, IConfigurationProvider
    {
        public EnvironmentConfiguration ActiveEnvironment { get; private set; }

        /// <summary>
        /// Reads the key MaxNbOfRetriesOn429, which differs from the property name, and falls back
        /// to the constant default of 5.
        /// </summary>
        public int MaxNbRetriesOn429 => this.GetSettingInt("MaxNbOfRetriesOn429", defaultValue: DEFAULT_MAX_NB_OF_RETRIES_ON_429);
        public bool UseConfiguredEnvironment => this.GetSettingBool(nameof(UseConfiguredEnvironment), false);

        public string OAuthClientId => this.GetSettingString(nameof(this.OAuthClientId));

        /// <summary>
        /// Backed by the key UseApi rather than the property name, defaulting to false.
        /// </summary>
        public bool UseWebApiLogin => this.GetSettingBool("UseApi", false);

        public CommonConfigurationProvider(AddinReferenceBase addinReference)
            : base(ConfigurationManager.OpenExeConfiguration(addinReference.AddinAssembly.Location))
        {
        }

        public void SetEnvironment(EnvironmentConfiguration environment)
        {
            this.ActiveEnvironment = environment;
        }

        public void SetEnvironmentToConfigured()
        {
            // Builds a custom environment from four base addresses read from settings, replacing
            // whatever environment was active before.
            this.ActiveEnvironment = EnvironmentHelper.GetConfiguredEnvironment(
                this.GetSettingString("BaseWebAddress"), 
                this.GetSettingString("BaseWebApiAddress"), 
                this.GetSettingString("BaseIdentityServerAddress"),
                this.GetSettingString("BaseCoreServiceAddress"));
        }

        private const int DEFAULT_MAX_NB_OF_RETRIES_ON_429 = 5;

    }
}
