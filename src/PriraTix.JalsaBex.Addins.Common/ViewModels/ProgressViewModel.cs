using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

/// <summary>
/// State of a progress dialog: the work's title and current step, how far it is, and whether the user asked to cancel it.
/// </summary>
public class ProgressViewModel : ViewModel
{
    private readonly CancellationTokenSource cancellationTokenSource;
    private string title;
    private string currentStep;
    private int? progressPercentage;
    private bool isMarquee;
    /// <summary>
    /// Starts as true, so a new dialog counts as busy until the work sets it to false.
    /// </summary>
    private bool processing = true;
    private bool? isCancellable;

    public ProgressViewModel()
        : this(null)
    {
    }

    public ProgressViewModel(CancellationTokenSource cancellationTokenSource)
    {
        this.cancellationTokenSource = cancellationTokenSource;
        ReportProgress = new Progress<ReportProgress>(Apply);
    }

    /// <summary>Reports are applied on the thread that created the view model.</summary>
    public IProgress<ReportProgress> ReportProgress { get; }

    public string Title
    {
        get => title;
        set { title = value; OnPropertyChanged(); }
    }

    public string CurrentStep
    {
        get => currentStep;
        set { currentStep = value; OnPropertyChanged(); }
    }

    public int? ProgressPercentage
    {
        get => progressPercentage;
        set { progressPercentage = value; OnPropertyChanged(); }
    }

    public bool IsMarquee
    {
        get => isMarquee;
        set { isMarquee = value; OnPropertyChanged(); }
    }

    /// <summary>Whether the work is still running; the dialog cannot be closed meanwhile.</summary>
    public bool Processing
    {
        get => processing;
        set { processing = value; OnPropertyChanged(); }
    }

    /// <summary>Whether the dialog offers to cancel: by default when there is a token source; a work may turn it off for a step.</summary>
    public bool IsCancellable
    {
        // While unset, this follows whether there is a token source. Once set, the stored value
        // wins, even true without a source, in which case Cancel only raises the change notice.
        get => isCancellable ?? cancellationTokenSource is not null;
        set { isCancellable = value; OnPropertyChanged(); }
    }

    public bool CancelRequested => cancellationTokenSource?.IsCancellationRequested ?? false;

    /// <summary>
    /// Without a source this is CancellationToken.None, which never signals.
    /// </summary>
    public CancellationToken CancellationToken => cancellationTokenSource?.Token ?? CancellationToken.None;

    public void Cancel()
    {
        cancellationTokenSource?.Cancel();
        // CancelRequested is computed rather than stored, so it needs its own notice.
        OnPropertyChanged(nameof(CancelRequested));
    }

    /// <summary>
    /// A null field leaves the current value as it is, so a report can update just the step. For
    /// the same reason a report cannot clear ProgressPercentage back to null.
    /// </summary>
    private void Apply(ReportProgress progress)
    {
        if (progress.Title is not null)
            Title = progress.Title;

        if (progress.CurrentStep is not null)
            CurrentStep = progress.CurrentStep;

        if (progress.ProgressPercentage is not null)
            ProgressPercentage = progress.ProgressPercentage;
    }
}
