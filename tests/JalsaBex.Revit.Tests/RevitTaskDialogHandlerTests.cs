/*
 * Starts a Revit host for an unattended run by creating RevitTaskDialogHandler on it, then raises
 * dialogs through the host and checks the number returned. The handler object is discarded; the
 * tests depend on it having attached itself to the host, whose ShowDialog then gives its answer.
 * Every dialog id in RevitTaskDialogHelper.DialogResultMappings must get its mapped result, and an
 * unknown dialog gets a default answer chosen from the buttons it offers.
 */
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PriraTix.JalsaBex.Addins.Autodesk.Revit;
using PriraTix.JalsaBex.Addins.Common.Providers;
using Xunit;

namespace JalsaBex.Revit.Tests;

/// <summary>An unattended publish answers Revit's dialogs itself, as RevitTaskDialogHandler is joined at an unattended start.</summary>
public class RevitTaskDialogHandlerTests
{
    private static UIControlledApplication StartUnattendedHost()
    {
        var application = new Application();
        var host = new UIControlledApplication(application);
        var logger = new SchedulerLogger(new SchedulerPathProvider(new RevitAddinReference(new UIApplication(application))));
        _ = new RevitTaskDialogHandler(host, logger, null);
        return host;
    }

    /// <summary>
    /// All eight buttons are offered, so each mapped answer is among the allowed choices.
    /// </summary>
    private static readonly int[] AllButtons = { (int)TaskDialogResult.Yes, (int)TaskDialogResult.No, (int)TaskDialogResult.Ok, (int)TaskDialogResult.Cancel, (int)TaskDialogResult.Close, (int)TaskDialogResult.CommandLink1, (int)TaskDialogResult.CommandLink2, (int)TaskDialogResult.CommandLink3 };

    [Fact]
    public void AKnownDialogGetsItsMappedAnswer()
    {
        var host = StartUnattendedHost();
        foreach (var mapping in RevitTaskDialogHelper.DialogResultMappings)
        {
            // The dialog id is the mapping's key, and the message text does not matter for the
            // answer.
            var answer = host.ShowDialog(new TaskDialogShowingEventArgs(mapping.Key, "message", true, 0, AllButtons));

            Assert.Equal((int)mapping.Value, answer);
        }
    }

    [Fact]
    public void AnUnknownDialogGetsTheFirstDefaultAnswerItAccepts()
    {
        var host = StartUnattendedHost();

        // Only Yes and No are offered to a dialog id with no mapping.
        var answer = host.ShowDialog(new TaskDialogShowingEventArgs("TaskDialog_Never_Seen", "message", true, 0, new List<int> { (int)TaskDialogResult.Yes, (int)TaskDialogResult.No }));

        // No is expected although Yes comes first in the offered list, so the choice follows the
        // handler's own order of default answers, not the dialog's.
        Assert.Equal((int)TaskDialogResult.No, answer);
    }
}
