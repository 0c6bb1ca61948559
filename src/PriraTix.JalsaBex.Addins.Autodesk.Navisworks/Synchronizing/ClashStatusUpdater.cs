/*
 * Maps a linked issue's open or closed state onto one Navisworks clash result and counts each
 * change in a SynchronizeResult.
 */
using Autodesk.Navisworks.Api.Clash;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing
{
    public class ClashStatusUpdater : IClashStatusUpdater
    {
        public void UpdateStatus(IClashResult clashResult, bool issueStatusClosed, SynchronizeResult synchronizeResult)
        {
            var currentStatus = clashResult.Status;
            // Only New, Active and Reviewed results are touched. Any other status is left as it
            // is, whatever the issue state.
            switch (currentStatus)
            {
                case ClashResultStatus.New:
                case ClashResultStatus.Active:
                case ClashResultStatus.Reviewed:
                    // A closed issue approves the clash and an open issue marks it Reviewed. A
                    // clash already Reviewed with an open issue is neither changed nor counted
                    // again.
                    if (issueStatusClosed)
                    {
                        if (clashResult.Status != ClashResultStatus.Approved)
                        {
                            clashResult.Status = ClashResultStatus.Approved;
                            synchronizeResult.ApprovedClashes++;
                        }
                    }
                    else
                    {
                        if (clashResult.Status != ClashResultStatus.Reviewed)
                        {
                            clashResult.Status = ClashResultStatus.Reviewed;
                            synchronizeResult.ReviewedClashes++;
                        }
                    }

                    break;
            }
        }
    }
}
