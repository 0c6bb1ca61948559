/*
 * Event data passing along a NotifyTaskCompletion wrapper that is fixed at construction and
 * read-only afterwards.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public class NotifyTaskCompletionEventArgs(NotifyTaskCompletion taskWrapper) : EventArgs
{
    #region Public properties

    public NotifyTaskCompletion TaskWrapper { get; } = taskWrapper;

    #endregion
}
