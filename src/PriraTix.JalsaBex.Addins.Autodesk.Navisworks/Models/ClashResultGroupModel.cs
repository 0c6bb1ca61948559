/*
 * Summarises one Navisworks clash result group for display: the abstract base copies the group's
 * Guid, display name and child count, then tallies each child clash by status. Each subclass only
 * decides which warning the group shows. The base constructor calls the warning override before
 * counting, so an override runs before any subclass constructor body.
 */
using System;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{
	/// <summary>
	/// Marks a group as invalid by showing the warning image with the invalid-group tooltip.
	/// </summary>
	public class ClashResultGroupInvalidModel : ClashResultGroupModel
	{
		public ClashResultGroupInvalidModel(ClashResultGroup theGroup) : base(theGroup)
		{
		}

		protected override void PopulateClashWarning()
		{
			ClashWarningViewModel.IsWarningImageVisible = true;
			ClashWarningViewModel.WarningImageTooltip = Resources.ClashGroup_Invalid;
		}
	}

	/// <summary>
	/// Marks a group as oversized by showing the warning image with the oversized-group tooltip.
	/// </summary>
	public class ClashResultGroupOversizedModel : ClashResultGroupModel
	{
		public ClashResultGroupOversizedModel(ClashResultGroup theGroup) : base(theGroup)
		{
		}

		protected override void PopulateClashWarning()
		{
			ClashWarningViewModel.IsWarningImageVisible = true;
			ClashWarningViewModel.WarningImageTooltip = Resources.ClashGroup_Oversized;
		}
	}

	public abstract class ClashResultGroupModel
	{
		public ClashWarningViewModel ClashWarningViewModel { get; } = new ClashWarningViewModel();

		public Guid ClashGroupGuid { get; }
		public string Name { get; }
		public int TotalIssues { get; }
		/// <summary>
		/// The per-status counters start at zero and are only raised by SetIssueCount while the
		/// object is constructed; their public setters let callers change them afterwards.
		/// </summary>
		public int ResolvedIssues { get; set; }
		public int ApprovedIssues { get; set; }
		public int ReviewedIssues { get; set; }
		public int ActiveIssues { get; set; }
		public int NewIssues { get; set; }

		protected ClashResultGroupModel(ClashResultGroup theGroup)
		{
			ClashGroupGuid = theGroup.Guid;
			Name = theGroup.DisplayName;
			// TotalIssues is the raw child count and is not derived from the per-status counters.
			TotalIssues = theGroup.Children.Count;

			// This virtual dispatch runs from the base constructor; the overrides here only touch
			// ClashWarningViewModel, which its property initializer has already created.
			InitializeModel(theGroup);
		}

		private void InitializeModel(ClashResultGroup theGroup)
		{
			PopulateClashWarning();

			foreach (SavedItem clashGiven in theGroup.Children)
				SetIssueCount(clashGiven);
		}

		protected abstract void PopulateClashWarning();

		private void SetIssueCount(SavedItem savedItem)
		{
			// The cast throws InvalidCastException for any child that is not a ClashResult; a
			// status outside the five cases below raises no counter.
			switch (((ClashResult) savedItem).Status)
			{
				case ClashResultStatus.New:
					NewIssues++;
					break;
				case ClashResultStatus.Active:
					ActiveIssues++;
					break;
				case ClashResultStatus.Reviewed:
					ReviewedIssues++;
					break;
				case ClashResultStatus.Approved:
					ApprovedIssues++;
					break;
				case ClashResultStatus.Resolved:
					ResolvedIssues++;
					break;
			}
		}
	}
}
