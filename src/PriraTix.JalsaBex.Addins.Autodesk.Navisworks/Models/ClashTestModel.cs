/*
 * Wraps a Navisworks clash test for display. It counts the test's top-level results by status and
 * collects groups with too many clashes. Assigning ClashTest recomputes everything: the counts
 * reset to zero and a new OversizedClashGroups collection is created. Each top-level result is
 * then counted by status and, if it is a group, classified by the user's oversize-group publish
 * option. The warning view model is updated last from the invalid groups found, and IsExpandable
 * and TotalIssues are derived from this state on each read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;

public class ClashTestModel : ViewModel
{
    /// <summary>
    /// Fixed limit used when oversize groups are not published as issues: a group of 100 children
    /// passes, 101 is flagged as invalid.
    /// </summary>
    private const int INVALID_CLASH_GROUP_MAX_QTY = 100;

    private readonly UserAddinSettings userAddinSettings;

    private string name;

    private global::Autodesk.Navisworks.Api.Clash.ClashTest clashTest;

    private ObservableCollection<ClashResultGroupModel> oversizedClashGroups;

    public ClashWarningViewModel ClashWarningViewModel { get; } = new ClashWarningViewModel();

    public ClashTestModel(global::Autodesk.Navisworks.Api.Clash.ClashTest clashTest, bool ignoreInvalidGroups,
        UserAddinSettings userAddinSettings)
    {
        this.userAddinSettings = userAddinSettings;

        IgnoreInvalidGroups = ignoreInvalidGroups;
        // ClashTest is set after IgnoreInvalidGroups and userAddinSettings because its setter runs
        // RefreshIssueCounts, which reads both.
        ClashTest = clashTest;
        ClashTestGuid = clashTest.Guid;
        Name = clashTest.DisplayName;
    }

    public ClashTestModel(global::Autodesk.Navisworks.Api.Clash.ClashTest clashTest, bool ignoreInvalidGroups, UserAddinSettings userAddinSettings, DateTime? lastSearchForUnlinkedIssues) : this(
        clashTest, ignoreInvalidGroups, userAddinSettings)
    {
        LastSearchForUnlinkedIssues = lastSearchForUnlinkedIssues;
    }

    public int ActiveIssues { get; set; }

    public int ApprovedIssues { get; set; }

    public global::Autodesk.Navisworks.Api.Clash.ClashTest ClashTest
    {
        get => clashTest;
        set
        {
            clashTest = value;

            // Refreshing before the notifications means IsExpandable, raised next, already
            // reflects the new groups.
            RefreshIssueCounts();

            OnPropertyChanged(nameof(ClashTest));
            OnPropertyChanged(nameof(IsExpandable));
        }
    }

    public Guid ClashTestGuid { get; }

    public bool IsExpandable
    {
        // Reads the collection that RefreshIssueCounts creates; the constructor's ClashTest
        // assignment has always created it first.
        get => OversizedClashGroups.Any();
    }

    public string Name
    {
        get => name;
        set
        {
            name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    public DateTime? LastSearchForUnlinkedIssues { get; set; }

    public bool IgnoreInvalidGroups { get; set; }

    public int NewIssues { get; set; }

    public ObservableCollection<ClashResultGroupModel> OversizedClashGroups
    {
        get => oversizedClashGroups;
        set
        {
            oversizedClashGroups = value;

            OnPropertyChanged(nameof(OversizedClashGroups));
        }
    }

    public int ResolvedIssues { get; set; }

    public int ReviewedIssues { get; set; }

    public int TotalIssues
    {
        // Results with a status outside these five are not counted by SetIssueCounts, so they are
        // missing from the total.
        get => NewIssues + ActiveIssues + ReviewedIssues + ApprovedIssues + ResolvedIssues;
    }

    private void AddInvalidClashGroup(ClashResultGroup clashResultGroup)
    {
        // A group of more than 100 children is dropped entirely when invalid groups are ignored.
        if (clashResultGroup.Children.Count <= INVALID_CLASH_GROUP_MAX_QTY)
        {
            return;
        }

        if (IgnoreInvalidGroups)
        {
            return;
        }

        OversizedClashGroups.Add(new ClashResultGroupInvalidModel(clashResultGroup));
    }

    private void AddOversizedClashGroup(ClashResultGroup clashResultGroup, int clashesToIssuesGroupThreshold)
    {
        // The threshold comes from user settings; e.g. with 50, a group of 51 clashes is listed as
        // oversized and one of 50 is not.
        if (clashResultGroup.Children.Count <= clashesToIssuesGroupThreshold)
        {
            return;
        }

        OversizedClashGroups.Add(new ClashResultGroupOversizedModel(clashResultGroup));
    }

    private void CategorizeClashGroups(IClashResult clashResult)
    {
        if (!(clashResult is ClashResultGroup clashResultGroup))
        {
            return;
        }

        // Only CreateIssues uses the user threshold; every other option falls back to the fixed
        // invalid-group limit.
        switch (userAddinSettings.ClashOversizeGroupsPublishOption)
        {
            case ClashOversizeGroupsPublishOption.CreateIssues:
                AddOversizedClashGroup(clashResultGroup, userAddinSettings.ClashesToIssuesGroupThreshold);
                break;
            default:
                AddInvalidClashGroup(clashResultGroup);
                break;
        }
    }

    private void InitializeClashGroups()
    {
        // A new instance is assigned, not cleared, so bindings receive the OversizedClashGroups
        // change notification.
        OversizedClashGroups = new ObservableCollection<ClashResultGroupModel>();
    }

    private void InitializeIssueCounts()
    {
        NewIssues = 0;
        ActiveIssues = 0;
        ReviewedIssues = 0;
        ApprovedIssues = 0;
        ResolvedIssues = 0;
    }

    private void PopulateClashWarning()
    {
        // Only invalid groups drive the warning; oversized groups from the CreateIssues option
        // leave it hidden.
        ClashWarningViewModel.IsWarningImageVisible = OversizedClashGroups.Any(group => group is ClashResultGroupInvalidModel);
        // The tooltip is formatted even when the count is zero and the image is hidden.
        ClashWarningViewModel.WarningImageTooltip =
            string.Format(global::PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Resources.ClashTest_MoreThan100Clashes,
                OversizedClashGroups.Count(group => group is ClashResultGroupInvalidModel));
    }

    private void RefreshIssueCounts()
    {
        InitializeIssueCounts();
        InitializeClashGroups();

        foreach (var clashResult in ClashHelper.GetTopLevelClashResultsForTest(ClashTest, null))
        {
            SetIssueCounts(clashResult);
            CategorizeClashGroups(clashResult);
        }

        PopulateClashWarning();
    }

    private void SetIssueCounts(IClashResult clashResult)
    {
        switch (clashResult.Status)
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
