/*
 * Event data naming a viewpoint, by id and optionally by view model, for creating a comment.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

public class ViewpointCommentCreateEventArgs() : EventArgs
{
    public int ViewpointId { get; set; }

    public ViewpointViewModel? ViewpointViewModel { get; set; }
}
