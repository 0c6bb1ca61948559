using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IModelInformationProvider
{
    /// <summary>
    /// Returns true if the addin has the capabilities to create viewpoints from the model
    /// </summary>
    bool CanCreateViewpoint { get; }

    /// <summary>
    /// Determines if viewpoint can be constructed from active 3D view, works for most addins but not all.
    /// </summary>
    bool CanCreateViewpointFromActiveView { get; }

    /// <summary>
    /// Creates a viewpoint from the currently active view. The active view must be a 3D view (not a 2D one), otherwise exception may occur or unpredictable behavior may ensue.
    /// </summary>
    Task<ViewpointViewModel> BuildViewpointFromActiveViewAsync(ModelViewInformationRequested infoRequested);

    /// <summary>
    /// Synchronous counterpart of BuildViewpointFromActiveViewAsync, with the same requirement that
    /// the active view be 3D.
    /// </summary>
    ViewpointViewModel BuildViewpointFromActiveView(ModelViewInformationRequested infoRequested);

    /// <summary>
    /// Refreshes the given viewpoint model with the requested information taken from the active
    /// view.
    /// </summary>
    ViewpointViewModel UpdateViewpointFromActiveView(ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm);
}
