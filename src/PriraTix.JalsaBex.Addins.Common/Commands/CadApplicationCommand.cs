/*
 * Base for commands that act on the CAD host's active view. It holds the root view model and
 * offers guard checks that subclasses combine in CanExecute. The checks depend on
 * IsActiveViewSupported, which each subclass supplies, on the project and loading state, or on the
 * issue's current viewpoint.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Common.SharedTypes;

namespace PriraTix.JalsaBex.Addins.Common.Commands;

/// <summary>
/// CAD-specific version of the ApplicationCommand
/// </summary>
public abstract class CadApplicationCommand : ApplicationCommand
{
    protected abstract bool IsActiveViewSupported();
    public JalsaBexViewModel RootViewModel { get; }

    protected CadApplicationCommand(JalsaBexViewModel viewModel)
    {
        RootViewModel = viewModel;
    }

    protected CadApplicationCommand(JalsaBexViewModel viewModel, string caption) : base(caption)
    {
        RootViewModel = viewModel;
    }

    /// <summary>
    /// A null root view model yields false rather than throwing.
    /// </summary>
    protected bool HasValidProjectSelected()
        => RootViewModel?.SelectedProject != null &&
           !RootViewModel.Loading;

    protected static bool HasSelectedElements(IssueViewModel issueVm)
    {
        var viewpoint = issueVm?.ViewpointImagesViewerViewModel?.CurrentViewpoint?.Viewpoint;
        // Only viewpoints whose source is CloudCISpecify count. A null anywhere in the chain gives
        // a null Source, which does not equal the enum value, so the result is false.
        return viewpoint?.Source == SourceType.CloudCISpecify && viewpoint.HasSelectedElements;
    }
    protected bool HasBasicRequirementsForViewInModel(IssueViewModel issueVm)
    {
        var viewpoint = issueVm?.CurrentViewpoint?.Viewpoint;

        if (viewpoint == null || !IsActiveViewSupported())
        {
            return false;
        }

        // A viewpoint can be shown only if the camera position and direction are both non-empty
        // and a view type is set.
        return !viewpoint.CameraInformation.Position.IsEmpty &&
               !viewpoint.CameraInformation.Direction.IsEmpty &&
               viewpoint.ViewType != ViewType.None;
    }

    protected bool CanRestoreElementsVisibility(IssueViewModel obj)
    {
        var source = obj?.CurrentViewpoint?.Viewpoint?.Source;
        return HasValidProjectSelected() && IsActiveViewSupported() && source == SourceType.CloudCISpecify;
    }
}
