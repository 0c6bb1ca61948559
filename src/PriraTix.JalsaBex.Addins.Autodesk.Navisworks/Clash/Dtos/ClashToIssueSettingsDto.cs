/*
 * Holds the yes/no switches and the integer group threshold chosen for turning clashes into
 * issues, such as whether closed clashes are skipped.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Dtos
{
    public class ClashToIssueSettingsDto
    {
        public bool IsSaveViewState { get; set; }

        public bool MustUpdateJalsaBexStatus { get; set; }

        public bool SkipIssueCreationForClosedClashes { get; set; }

        public bool UseClashTestNameAsGroup { get; set; }

        public bool PublishGroupViewpointAndFirstClash { get; set; }

        public bool UpdateIssueToDefaultProjectStatus { get; set; }

        public int ClashesToIssuesGroupThreshold { get; set; }
    }
}
