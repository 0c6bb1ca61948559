/*
 * Holds the install location kind that AddinReferenceBase detects when it is constructed.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class AddinInstallDirectoryInfo
    {
        public JalsaBexInstallLocation LocationType { get; set; }
    }
}
