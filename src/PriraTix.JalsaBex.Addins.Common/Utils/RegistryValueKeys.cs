/*
 * Registry value key names, with one member for file-set association warnings.
 */
namespace PriraTix.JalsaBex.Addins.Common.Utils;

public enum RegistryValueKeys
{
    IgnoringFileSetsAssociationWarnings,
}
