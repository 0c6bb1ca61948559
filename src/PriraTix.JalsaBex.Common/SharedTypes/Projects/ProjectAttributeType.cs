/*
 * Project attribute kinds: Text is 0 and the default, Predefined is 1.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    public enum ProjectAttributeType
    {
        Text = 0,
        Predefined = 1
    }
}
