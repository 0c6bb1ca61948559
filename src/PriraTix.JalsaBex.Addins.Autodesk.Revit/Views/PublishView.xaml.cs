/*
 * Publish window typed to `RevitPublishViewModel`, which the base class receives before the XAML
 * is loaded.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;

/// <summary>
/// Interaction logic for RevitPublishWindow.xaml
/// </summary>
public partial class RevitPublishWindow : TypedWindowBase<RevitPublishViewModel>
{
    public RevitPublishWindow(RevitPublishViewModel publishViewModel) : base(publishViewModel)
    {
        InitializeComponent();
    }
}
