/*
 * Schedule window typed to `RevitScheduleViewModel`. Once it has loaded, keyboard focus moves to
 * the common scheduling options control.
 */
using System.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels.Schedule;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;

/// <summary>
/// Interaction logic for RevitScheduleWindow.xaml
/// </summary>
public partial class RevitScheduleWindow : TypedWindowBase<RevitScheduleViewModel>
{
    public RevitScheduleWindow(RevitScheduleViewModel scheduleViewModel) : base(scheduleViewModel)
    {
        InitializeComponent();

        // Focus is set in `Loaded` rather than the constructor, because a control can only take
        // focus once it is part of the displayed visual tree.
        Loaded += RevitScheduleWindow_Loaded;
    }

    private void RevitScheduleWindow_Loaded(object sender, RoutedEventArgs e)
    {
        CommonSchedulingOptionsControl.Focus();
    }
}
