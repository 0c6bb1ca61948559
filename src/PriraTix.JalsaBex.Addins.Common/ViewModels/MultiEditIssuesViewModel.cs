/*
 * Builds one JSON Patch request that applies the same edits to every issue selected in the parent
 * view model, and sends it through the API client. UpdateIssues runs inside
 * TaskHelper.RunTaskWithCurrentCulture; CreateIssuesPatchInput gathers the selected issue ids and
 * asks three helpers for Replace operations. Each helper adds an operation only when the matching
 * IssueDetails field holds a value, so blank fields produce no operation. Whether the call
 * succeeds or fails, the window is closed and the parent's filter is refreshed. The constructor
 * also hooks every custom attribute so that editing it re-runs the empty-value check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.Properties;
using JalsaBex.Common.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
  public class MultiEditIssuesViewModel : ViewModel
  {
    private bool isUpdating;
    /// <summary>
    /// Copied from the parent view model at construction and used for the single multi-edit call.
    /// </summary>
    private readonly PriraTix.JalsaBex.Addins.Common.Services.JalsaBexApiClient apiClient;

    public IssueDetailsViewModel IssueDetails { get; set; }

    public bool IsUpdating
    {
      get => isUpdating;
      set { isUpdating = value; OnPropertyChanged(nameof(IsUpdating)); }
    }

    private JalsaBexViewModel JalsaBexViewModel { get; }

    public ICommand SaveCommand { get; set; }
    public Action CloseAction { get; set; }

    public MultiEditIssuesViewModel(JalsaBexViewModel jalsaBexViewModel, IssueDetailsViewModel issueDetails)
    {
      JalsaBexViewModel = jalsaBexViewModel;
      IssueDetails = issueDetails;
      SaveCommand = new RelayCommand(UpdateIssues);
      // Only attributes already in IssueProjectAttributes at this point get a handler.
      AttachEmptyValidation();
      apiClient = jalsaBexViewModel.ApiClient;
    }

    private void AttachEmptyValidation()
    {
      foreach (var attribute in IssueDetails.IssueProjectAttributes)
      {
        // The handler ignores which property changed, so any change to an attribute revalidates
        // the whole details form.
        attribute.PropertyChanged += (sender, args) => IssueDetails.ValidateIsEmpty();
      }
    }

    /// <summary>
    /// Being async void, this method must catch its own exceptions; IsUpdating stays true until
    /// CloseWindow resets it.
    /// </summary>
    private async void UpdateIssues()
    {
      IsUpdating = true;

      try
      {

        await TaskHelper.RunTaskWithCurrentCulture(() =>
        {
          // Hub and project ids are read at save time, from the current selection in the parent
          // view model.
          var projectApiContext = new ProjectApiContext(JalsaBexViewModel.SelectedHub.Id, JalsaBexViewModel.SelectedProject.Id);

          // CreateIssuesPatchInput is called inside the task, so the selection and field values
          // are read there, not before the task starts.
          TaskHelper.RunSync(() => apiClient.ApplyIssueMultiEdit(projectApiContext, CreateIssuesPatchInput()));
        });

      }
      catch (Exception ex)
      {
        // On failure the window is closed first and the error is shown afterwards.
        CloseWindow();
        DisplayUnhandledException(Resources.Error_Unexpected, ex);
      }
      finally
      {
        CloseWindow();
        // Runs after success and after failure alike, executing the parent's RefreshFilterCommand
        // with a null parameter.
        JalsaBexViewModel.RefreshFilterCommand.Execute(null);
      }
    }

    private IssuesPatchInput CreateIssuesPatchInput()
    {
      // If no issue has IsSelected set, IssueIds is an empty array and the operations are still
      // sent.
      IssuesPatchInput patchModel = new IssuesPatchInput()
      {
        IssueIds = JalsaBexViewModel.Issues
          .Where(x => x.IsSelected)
          .Select(x => x.Issue.Id)
          .ToArray(),
        Operations = new List<Marvin.JsonPatch.Operations.Operation<IssuesMultiEditInfoPatch>>()
      };

      // Building on a typed JsonPatchDocument lets the lambdas supply the patch paths; the
      // resulting operations are then copied into the input's list.
      var patchOperations = new Marvin.JsonPatch.JsonPatchDocument<IssuesMultiEditInfoPatch>();

      AddFieldOperations(patchOperations);
      AddCollectionOperations(patchOperations);
      AddDateAndCustomOperations(patchOperations);

      patchModel.Operations.AddRange(patchOperations.Operations);

      return patchModel;
    }

    private void AddFieldOperations(Marvin.JsonPatch.JsonPatchDocument<IssuesMultiEditInfoPatch> patchOperations)
    {
      // A null selection means "leave as is", so no operation is added for that field.
      if (IssueDetails.SelectedFrontEndUser != null)
      {
        patchOperations.Replace(p => p.AssignedToUserId, IssueDetails.SelectedFrontEndUser.Id);
      }

      // Group is text, so an empty string is treated the same as no choice.
      if (!string.IsNullOrEmpty(IssueDetails.Group))
      {
        patchOperations.Replace(p => p.Group, IssueDetails.Group);
      }

      if (IssueDetails.SelectedPriority != null)
      {
        patchOperations.Replace(p => p.PriorityId, IssueDetails.SelectedPriority.Id);
      }

      if (IssueDetails.SelectedProjectPhase != null)
      {
        patchOperations.Replace(p => p.PhaseId, IssueDetails.SelectedProjectPhase.Id);
      }

      if (IssueDetails.SelectedProjectZone != null)
      {
        patchOperations.Replace(p => p.ZoneId, IssueDetails.SelectedProjectZone.Id);
      }

      if (IssueDetails.SelectedStatus != null)
      {
        patchOperations.Replace(p => p.StatusId, IssueDetails.SelectedStatus.Id);
      }

      if (IssueDetails.SelectedType != null)
      {
        patchOperations.Replace(p => p.TypeId, IssueDetails.SelectedType.Id);
      }

      if (IssueDetails.SelectedVisibility != null)
      {
        patchOperations.Replace(p => p.IsRestricted, IssueDetails.SelectedVisibility.IsRestricted);
      }
    }

    private void AddCollectionOperations(Marvin.JsonPatch.JsonPatchDocument<IssuesMultiEditInfoPatch> patchOperations)
    {
      // Whole lists are replaced, not appended to: picking teams with ids 3 and 7 sends TeamIds
      // [3, 7].
      if (IssueDetails.SelectedDisciplines != null && IssueDetails.SelectedDisciplines.Any())
      {
        patchOperations.Replace(p => p.LabelIds, IssueDetails.SelectedDisciplines?.Select(x => x.Id).ToList());
      }

      if (IssueDetails.SelectedTeams != null && IssueDetails.SelectedTeams.Any())
      {
        patchOperations.Replace(p => p.TeamIds, IssueDetails.SelectedTeams.Select(x => x.Id).ToList());
      }

      if (IssueDetails.SelectedNotifiableEntities != null && IssueDetails.SelectedNotifiableEntities.Any())
      {
        // The mixed list is split by runtime type, and a null Id becomes 0; both replacements are
        // added, so choosing only users still sends an empty TeamsToNotifyIds list.
        var selectedProjectTeams = IssueDetails.SelectedNotifiableEntities!
          .OfType<ProjectTeamModel>()
          .Select(x => x.Id.GetValueOrDefault())
          .ToList();

        patchOperations.Replace(p => p.TeamsToNotifyIds, selectedProjectTeams);

        var selectedUsers = IssueDetails.SelectedNotifiableEntities
          !.OfType<FrontEndUserModel>()
          .Select(u => u.Id.GetValueOrDefault())
          .ToList();

        patchOperations.Replace(p => p.UsersToNotifyIds, selectedUsers);
      }
    }

    private void AddDateAndCustomOperations(Marvin.JsonPatch.JsonPatchDocument<IssuesMultiEditInfoPatch> patchOperations)
    {
      if (IssueDetails.SelectedDueDate != null)
      {
        // The picked date is converted to UTC before sending.
        patchOperations.Replace(p => p.DueDate, IssueDetails.SelectedDueDate?.ToUniversalTime());
      }

      if (IssueDetails.IssueProjectAttributes != null)
      {
        // Only attributes whose ContainsValue is true are sent; if none qualify, no
        // CustomAttributes operation is added.
        if (IssueDetails.IssueProjectAttributes.Any(ipa => ipa.ContainsValue()))
        {
          patchOperations.Replace(p => p.CustomAttributes, IssueDetails.IssueProjectAttributes.Where(ipa => ipa.ContainsValue()).Select(ipa => ipa.ToApIssueCustomAttributeInput()).ToList());
        }
      }
    }

    private void CloseWindow()
    {
      // CloseAction must be assigned before saving, or this call throws.
      CloseAction();
      IsUpdating = false;
    }

  }
}
