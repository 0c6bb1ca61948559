/*
 * Contracts for clash-status work. They cover synchronizing selected tests, updating one clash
 * result from whether its issue is closed while counting into a SynchronizeResult, and scanning
 * tests for unlinked issues.
 */
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing
{
    public interface IClashStatusSynchronizer
    {
        Task Synchronize(List<ClashTestModel> selectedClashTests);
    }

    public interface IClashStatusUpdater
    {
        void UpdateStatus(IClashResult clashResult, bool issueStatusClosed, SynchronizeResult synchronizeResult);
    }

    public interface IClashUnlinkedIssueScan
    {
        Task ScanAsync(List<ClashTestModel> selectedClashTests);
    }
}
