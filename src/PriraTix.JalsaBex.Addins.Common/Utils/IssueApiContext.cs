/*
 * A project API context narrowed to one issue; Validate runs the hub and project checks first,
 * then rejects an issue id of zero or less.
 */
namespace PriraTix.JalsaBex.Addins.Common.Utils;

public class IssueApiContext : ProjectApiContext
{
    public IssueApiContext(string hubKey, int projectId, int issueId)
        : base(hubKey, projectId)
    {
        IssueId = issueId;
    }

    public int IssueId { get; }

    public override void Validate()
    {
        base.Validate();

        if (IssueId <= 0)
            throw new InvalidOperationException("The API context has no issue.");
    }
}
