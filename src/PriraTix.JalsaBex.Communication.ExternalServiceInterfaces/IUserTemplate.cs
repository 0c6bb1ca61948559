/*
 * A named, possibly shared wrapper around an issue filter template.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IUserTemplate : IIdNameProperty
    {
        IIssueFilterTemplate IssueFilterTemplate { get; set; }

        bool IsShared { get; set; }
    }
}
