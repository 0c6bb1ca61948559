/*
 * Carries the path of a user-supplied configuration bundle to OverrideConfiguration, which
 * requires that file to exist.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct
{
    public class IfcConfigurationFileOverride
    {
        public string ConfigurationBundleFilePath { get; set; }

        public IfcConfigurationFileOverride(string configurationBundleFilePath)
        {
            ConfigurationBundleFilePath = configurationBundleFilePath;
        }
    }
}
