/*
 * Contract for the document's clash tests. It lists them, optionally skipping invalid groups,
 * either directly or with their data loaded asynchronously. It copies the document's clash data
 * and applies such data back. It updates clash statuses from issue statuses, counting changes in a
 * SynchronizeResult and reporting progress.
 */
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services
{
    public interface IClashTestService
    {
        List<ClashTestModel> GetAvailableClashTests(bool ignoreInvalidGroups);

        Task<List<ClashTestModel>> GetAvailableClashTestsWithData(bool ignoreInvalidGroups);

        ClashTestsData GetDocumentClashTestsDataCopy();

        void ApplyDocumentClashTestsData(ClashTestsData clashTestsData);

        void UpdateClashStatus(ClashTest clashTest, List<ClashIssueStatuses> btClashTestIssueStatuses, SynchronizeResult synchronizeResult, ProgressViewModel progressViewModel);
    }
}
