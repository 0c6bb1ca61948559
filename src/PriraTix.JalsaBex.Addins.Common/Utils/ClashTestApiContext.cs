/*
 * A project API context that also names one clash test by its string id.
 */
namespace PriraTix.JalsaBex.Addins.Common.Utils;

public class ClashTestApiContext : ProjectApiContext
{
    public ClashTestApiContext(string hubKey, int projectId, string testId)
        : base(hubKey, projectId)
    {
        TestId = testId;
    }

    public string TestId { get; }
}
