/*
 * Event data carrying the page to navigate to, which may be null.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System;
using System.Windows.Controls;

public class NavigationToPageEventArgs(Page? wantedPage) : EventArgs
{
    #region Public properties

    public Page? Page { get; } = wantedPage;

    #endregion
}
