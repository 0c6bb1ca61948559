/*
 * Keeps an observable list of clash tests in step with what the clash test service reports,
 * matching entries by ClashTestGuid. Each refresh first removes tests whose GUID is no longer
 * reported. It then updates the name, invalid-group flag and clash test of the remaining matches
 * in place and appends new ones, so bound views keep the same item instances. SelectedTests is a
 * separate collection that refreshing never changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class ClashTestsSelectorViewModel : ViewModel
    {
        private readonly IClashTestService clashTestService;

        public ObservableCollection<ClashTestModel> NavisworksClashTests { get; } =
            new ObservableCollection<ClashTestModel>();

        public ObservableCollection<ClashTestModel> SelectedTests { get; } = new ObservableCollection<ClashTestModel>();

        /// <summary>
        /// With this constructor clashTestService stays null, so both refresh methods need the
        /// instance built through the other constructor.
        /// </summary>
        public ClashTestsSelectorViewModel()
        {
        }

        public ClashTestsSelectorViewModel(IClashTestService clashTestService)
        {
            this.clashTestService = clashTestService;
        }

        public void RefreshClashTests(bool ignoreInvalidGroups)
        {
            var navisworksClashTests = clashTestService.GetAvailableClashTests(ignoreInvalidGroups);

            DeleteInexistentClashTests(navisworksClashTests);
            AddOrUpdateClashTests(navisworksClashTests);
        }

        /// <summary>
        /// Does the same reconciliation as RefreshClashTests, but awaits the service's data-loading
        /// variant, so the list only changes after the await resumes.
        /// </summary>
        public async Task RefreshClashTestsWithData(bool ignoreInvalidGroups)
        {
            List<ClashTestModel> clashTests =
                await clashTestService.GetAvailableClashTestsWithData(ignoreInvalidGroups);
            
            DeleteInexistentClashTests(clashTests);
            AddOrUpdateClashTests(clashTests);
        }

        private void DeleteInexistentClashTests(List<ClashTestModel> clashTests)
        {
            // Each current test searches the incoming list by GUID. For example, with current A,
            // B, C and incoming B, C, D, only A is removed. Removal does not touch SelectedTests.
            var deleteClashTestModels = NavisworksClashTests.Select(currentClashTest => new
                {
                    currentClashTest,
                    existingClashTest =
                        clashTests.FirstOrDefault(x => x.ClashTestGuid == currentClashTest.ClashTestGuid)
                }).Where(a => a.existingClashTest == null)
                .Select(a => a.currentClashTest)
                .ToList();
            
            NavisworksClashTests.RemoveRange(deleteClashTestModels);
        }

        /// <summary>
        /// Continuing the example, B and C are updated in place and D is appended, giving B, C, D.
        /// If the incoming list repeats a GUID, the first copy is added and the second overwrites
        /// that entry's fields.
        /// </summary>
        public void AddOrUpdateClashTests(List<ClashTestModel> clashTests)
        {
            foreach (var newTest in clashTests)
            {
                var clashTestModelToUpdate =
                    NavisworksClashTests.FirstOrDefault(x => x.ClashTestGuid == newTest.ClashTestGuid);

                if (clashTestModelToUpdate != null)
                {
                    clashTestModelToUpdate.Name = newTest.Name;
                    clashTestModelToUpdate.IgnoreInvalidGroups = newTest.IgnoreInvalidGroups;
                    clashTestModelToUpdate.ClashTest = newTest.ClashTest;
                }
                else
                {
                    NavisworksClashTests.Add(newTest);
                }
            }
        }
    }
}
