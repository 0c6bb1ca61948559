/*
 * Immutable holder of a single display name string.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class DisplayNameModel
    {
        public string DisplayName { get; }

        public DisplayNameModel(string displayName)
        {
            DisplayName = displayName;
        }
    }
}
