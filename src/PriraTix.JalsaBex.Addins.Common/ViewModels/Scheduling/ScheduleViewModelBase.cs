/*
 * Base class for schedule dialogs. It owns the shared scheduling options child and a Save command
 * that can run only while those options allow saving. A save validates the project API context,
 * asks the subclass for its job (which it can build with BuildSchedulerJobModelGeneric, adding its
 * document path), and rejects a one-time job whose start has already passed. It then stores the
 * refresh token and registers the job through the job manager. Every failure path re-enables the
 * Save button and shows a message: known scheduling errors show their own text, and anything else
 * is logged and replaced by a generic message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using JalsaBex.Common.Scheduling;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;

public abstract class ScheduleViewModelBase : ViewModel
{
    private readonly UserApiModel currentUser;
    private readonly string currentJalsaBexEnvironmentId;
    private readonly ProjectApiContext projectApiContext;
    private readonly ScheduleJobManagerBase jobManager;
    private readonly OauthCredentialCache currentCredentialCache;
    /// <summary>
    /// Separate from the command's CanExecute: cleared while a save runs, restored on every failure
    /// path, and left false after success.
    /// </summary>
    private bool isSavedButtonEnabled;

    public ICommand SaveCommand { get; }
    public CommonSchedulingOptionsViewModel CommonSchedulingOptionsViewModel { get; }
    public bool IsSavedButtonEnabled
    {
        get => isSavedButtonEnabled;
        set
        {
            isSavedButtonEnabled = value;
            OnPropertyChanged(nameof(IsSavedButtonEnabled));
        }
    }
    public bool ScheduleSuccessful { get; private set; }

    protected abstract IfcSchedulerJobBase BuildSchedulerJobModel();
    protected abstract string GetDocumentFilePath();

    protected ScheduleViewModelBase(
        string currentJalsaBexEnvironmentId,
        UserApiModel currentUser,
        ProjectApiContext projectApiContext,
        JalsaBexApiClient apiClient,
        ScheduleJobManagerBase jobManager, OauthCredentialCache currentCredentialCache)
    {
        this.currentJalsaBexEnvironmentId = currentJalsaBexEnvironmentId;
        this.currentUser = currentUser;
        this.projectApiContext = projectApiContext;
        this.jobManager = jobManager;
        this.currentCredentialCache = currentCredentialCache;

        CommonSchedulingOptionsViewModel = RegisterChildViewModel<CommonSchedulingOptionsViewModel>();
        // The command's enabled state follows the options child's IsSavingEnabled: name, date and
        // time must all be set.
        SaveCommand = new RelayCommand(SaveJobSchedule, o => CommonSchedulingOptionsViewModel.IsSavingEnabled);
        IsSavedButtonEnabled = true;
        ScheduleSuccessful = false;
    }

    protected T BuildSchedulerJobModelGeneric<T>() where T : IfcSchedulerJobBase, new()
    {
        var schedulerJobModel = CommonSchedulingOptionsViewModel
            .BuildSchedulerJobModelWithGenericInfo<T>(projectApiContext, currentUser, currentJalsaBexEnvironmentId);

        // The subclass supplies the document path after the common fields and trigger are filled.
        schedulerJobModel.DocumentFilePath = GetDocumentFilePath();
        return schedulerJobModel;
    }

    /// <summary>
    /// Rewraps any failure as ScheduleException so SaveJobSchedule shows its message as an error;
    /// it keeps the message and the original's inner exception, not the original itself.
    /// </summary>
    private void ValidateApiContext()
    {
        try
        {
            projectApiContext.Validate();
        }
        catch (Exception e)
        {
            throw new ScheduleException(e.Message, e.InnerException);
        }
    }

    /// <summary>
    /// Registration with the server and the Windows Task Scheduler happens here, so an override
    /// that skips the base call registers nothing. The result reads as "&lt;label&gt; :
    /// &lt;execution time&gt;".
    /// </summary>
    protected virtual async Task<string> BuildContentMessage(IfcSchedulerJobBase job)
    {
        var executionTime = await jobManager.RegisterJobToServerAndWindowsTaskScheduler(job);
        return Properties.Resources.ScheduleWindow_ExecutionTime + " : " + executionTime;
    }

    /// <summary>
    /// async void, so every exception is caught inside. The WaitCursor is disposed only after the
    /// awaited registration finishes, keeping the busy cursor for the whole save.
    /// </summary>
    private async void SaveJobSchedule()
    {
        using (new WaitCursor())
        {
            IsSavedButtonEnabled = false;
            try
            {
                ValidateApiContext();
                var job = BuildSchedulerJobModel();
                // Checked after building, because it needs the job's combined BeginTime.
                if (!IsDateSelectionValid(job))
                {
                    IsSavedButtonEnabled = true;
                    OnShowMessage(new ShowMessageEventArgs(Properties.Resources.ScheduleWindow_InvalidDateTimeSelected, Properties.Resources.ScheduleWindow_Title, MessageType.Warning, MessageButton.OK));

                    return;
                }
                await ScheduleJob(job);
            }
            catch (ScheduleTriggerValidationException se)
            {
                // Trigger validation problems are shown as warnings; the two following kinds are
                // shown as errors with their own message.
                IsSavedButtonEnabled = true;
                OnShowMessage(new ShowMessageEventArgs(se.Message, Properties.Resources.ScheduleWindow_Title, MessageType.Warning, MessageButton.OK));
            }
            catch (ScheduleTriggerValidationErrorException triggerEx)
            {
                HandleException(triggerEx.Message);
            }
            catch (ScheduleException sEx)
            {
                HandleException(sEx.Message);
            }
            catch (Exception ex)
            {
                LogAndHandleException(ex);
            }
        }
    }

    /// <summary>
    /// Only one-time jobs are checked: a one-time start one minute ago fails, while a daily job
    /// with the same start passes.
    /// </summary>
    private static bool IsDateSelectionValid(IfcSchedulerJobBase job)
    {
        return job.Frequency != FrequencyType.OneTime || job.BeginTime >= DateTime.Now;
    }

    private async Task ScheduleJob(IfcSchedulerJobBase job)
    {
        // The refresh token is stored before registration, so it remains saved even if
        // registration then fails.
        CredentialStorage.SaveToken(CredentialCategory.PublishScheduler, currentJalsaBexEnvironmentId, currentUser.Username, currentCredentialCache.RefreshToken);

        var contentMessage = await BuildContentMessage(job);
        // Falls back to an empty title message if the resource is null.
        OnShowMessage(new ShowMessageEventArgs(Properties.Resources.ScheduleWindow_Message_PublishTaskSuccessfullyCreated ?? "",
            Properties.Resources.ScheduleWindow_Title, MessageType.Information, MessageButton.OK) { ContentMessage = contentMessage });
        ScheduleSuccessful = true;
        DialogResult = true;
    }

    /// <summary>
    /// Maps a publish mapping view model to a configuration. A revision needs SelectedModelSummary
    /// set, because its Id is read with the null-forgiving operator. A new model takes the selected
    /// discipline ids and, if one is selected, the folder id; otherwise the folder id stays null.
    /// </summary>
    protected static SchedulingModelPublishConfiguration CreateModelPublishConfigurationFromViewModel(PublishIfcModelMappingViewModelBase viewModel)
    {
        var configuration = new SchedulingModelPublishConfiguration
        {
            SourceModelPath = viewModel.SourceModel.VirtualPath,
            TargetModelName = viewModel.ModelFileName,
            AddAsRevision = viewModel.IsRevision
        };
        if (viewModel.IsRevision)
        {
            configuration.Parent3DModelId = viewModel.SelectedModelSummary!.Id;
        }
        else
        {
            configuration.NewModelDisciplineIds = viewModel.SelectedDisciplines.Select(d => d.Id).ToList();
            configuration.NewModelFolderId = viewModel.SelectedModelsFolder?.Id;
        }
        return configuration;
    }

    private void LogAndHandleException(Exception e)
    {
        // The full exception text goes to the job manager log, while the user sees only a generic
        // resource message.
        jobManager.LogLine("Error in $SaveJobSchedule:");
        jobManager.LogLine(e.ToString());
        HandleException(Properties.Resources.ScheduleWindow_ErrorMessage_Unexpected_JobScheduleRegistering);
    }

    /// <summary>
    /// Shared error path: re-enables Save so the user can retry, then shows the message as an
    /// error.
    /// </summary>
    private void HandleException(string message)
    {
        IsSavedButtonEnabled = true;
        OnShowMessage(new ShowMessageEventArgs(message, Properties.Resources.ScheduleWindow_Title, MessageType.Error, MessageButton.OK));
    }
}
