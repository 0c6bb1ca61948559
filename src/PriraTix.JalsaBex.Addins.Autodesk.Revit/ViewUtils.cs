/*
 * Activates a view and hands back a wrapper around its open UI view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using JalsaBex.Common.Guards;
using System;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

public static class ViewUtils
{
    public static UiViewSessionWrapper OpenViewTemporarily(this UIDocument uiDocument, View view)
    {
        ThrowIf.Argument.IsNull(() => uiDocument);
        ThrowIf.Argument.IsNull(() => view);

        // Activation comes before the lookup, since `GetOpenUIViews` lists only views open in the
        // UI.
        RevitHelpers.ActivateAndRefreshView(uiDocument, view);

        // Matching is done by element id. Throws if activation left the view absent.
        var uiActiveView = uiDocument.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == view.Id)
                   ?? throw new InvalidOperationException("Expected to find the view in the list of open views, but didn't.");

        return new UiViewSessionWrapper(uiActiveView);
    }
}
