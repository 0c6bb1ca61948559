/*
 * Run mode of the add-in; NotSet is first and thus the default.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum AddinMode
{
    NotSet,
    Addin,
    Standalone,
    Server
}
