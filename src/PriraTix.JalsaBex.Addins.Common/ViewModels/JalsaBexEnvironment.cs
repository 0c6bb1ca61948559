/*
 * Defines six environment values, with ConfigFile at ordinal zero and Prod last.
 */
namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public enum JalsaBexEnvironment
    {
        ConfigFile,
        Debug,
        Dev,
        QA,
        Beta,
        Prod,
    }
}
