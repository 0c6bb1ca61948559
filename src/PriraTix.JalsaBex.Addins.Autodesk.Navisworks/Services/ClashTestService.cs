/*
 * Reads and updates the active document's clash tests. It copies the clash test data out and back
 * in, lists each saved ClashTest as a ClashTestModel using the current user's add-in settings, and
 * applies closed or open issue states to matching clash results through IClashStatusUpdater.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2.Clash;
using SavedItem = Autodesk.Navisworks.Api.SavedItem;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services
{
	public class ClashTestService : IClashTestService
	{
		private readonly IClashStatusUpdater clashStatusUpdater;
		private readonly ICurrentUserProvider currentUserProvider;

		/// <summary>
		/// These are re-read on every access, so they follow the active document.
		/// DocumentClashTests dereferences DocumentClash, so the listing methods check
		/// DocumentClash for null before using it.
		/// </summary>
		private Document ActiveDocument => Application.ActiveDocument;
		private DocumentClash DocumentClash => ActiveDocument.Clash as DocumentClash;
		private DocumentClashTests DocumentClashTests => DocumentClash.TestsData;

		public ClashTestService(IClashStatusUpdater clashStatusUpdater, 
			ICurrentUserProvider currentUserProvider,
			JalsaBexApiClient apiClient,
			ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider)
		{
			this.clashStatusUpdater = clashStatusUpdater;
			this.currentUserProvider = currentUserProvider;
		}

		/// <summary>
		/// Copying out and CopyFrom back in form a pair, so a caller can change a detached
		/// ClashTestsData and then apply it to the document.
		/// </summary>
		public ClashTestsData GetDocumentClashTestsDataCopy()
		{
			return DocumentClashTests.CreateCopy();
		}

		public void ApplyDocumentClashTestsData(ClashTestsData clashTestsData)
		{
			DocumentClashTests.CopyFrom(clashTestsData);
		}

		public List<ClashTestModel> GetAvailableClashTests(bool ignoreInvalidGroups)
		{
			// The current user is read before the null check, so a missing document clash still
			// calls the provider.
			var currentUser = currentUserProvider.GetCurrentUserModel();

			if (DocumentClash == null)
				return new List<ClashTestModel>();

			return DocumentClashTests
				.GetSavedTests()
				.OfType<ClashTest>()
				.Select(clashTest => new ClashTestModel(
					clashTest,
					ignoreInvalidGroups,
					currentUser.UserAddinSettings))
				.ToList();
		}

		/// <summary>
		/// The work runs synchronously and the list is wrapped in an already-completed task.
		/// </summary>
		public Task<List<ClashTestModel>> GetAvailableClashTestsWithData(bool ignoreInvalidGroups)
		{
			var currentUser = currentUserProvider.GetCurrentUserModel();

			if (DocumentClash == null)
				return Task.FromResult(new List<ClashTestModel>());

			var results = DocumentClashTests.GetSavedTests().OfType<ClashTest>().Select(clashTest => new ClashTestModel(
					clashTest,
					ignoreInvalidGroups,
					currentUser.UserAddinSettings))
				.ToList();

			return Task.FromResult(results);
		}

		public void UpdateClashStatus(
			ClashTest clashTest, 
			List<ClashIssueStatuses> btClashTestIssueStatuses,
			SynchronizeResult synchronizeResult,
			ProgressViewModel progressViewModel)
		{
			if (btClashTestIssueStatuses == null || btClashTestIssueStatuses.Count == 0)
				return;

			var clashResults = Clash.ClashHelper.GetClashResultsForTest(clashTest);
			// ToDictionary throws ArgumentException if two statuses share a ClashUniqueId.
			var jalsaBexClashes = btClashTestIssueStatuses.ToDictionary(c => c.ClashUniqueId, d => d.IssueIsClosed);
			// Results are matched on the representative result's Guid in brace ("B") format, so
			// ClashUniqueId must use that same format.
			foreach (var clashResult in clashResults.Where(x => 
				jalsaBexClashes.Keys.Contains(x.RepresentativeResult.Guid.ToString("B"))))
			{
				// Cancellation is checked before each update; statuses already updated stay
				// changed when it throws.
				progressViewModel.CancellationToken.ThrowIfCancellationRequested();

				var issueIsClose = jalsaBexClashes[clashResult.RepresentativeResult.Guid.ToString("B")];
				clashStatusUpdater.UpdateStatus(clashResult, issueIsClose, synchronizeResult);
			}
		}
	}
}
