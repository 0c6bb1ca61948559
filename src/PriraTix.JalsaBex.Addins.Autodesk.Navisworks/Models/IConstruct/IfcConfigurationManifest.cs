/*
 * Holds the two file paths an export needs, the search-sets file and the ICP profile, set once at
 * construction.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct
{
    public class IfcConfigurationManifest
    {
        public string SearchSetsXmlFilePath { get; }

        public string IcpProfileFilePath { get; }

        public IfcConfigurationManifest(string searchSetsXmlFilePath, string icpProfileFilePath)
        {
            SearchSetsXmlFilePath = searchSetsXmlFilePath;
            IcpProfileFilePath = icpProfileFilePath;
        }
    }
}
