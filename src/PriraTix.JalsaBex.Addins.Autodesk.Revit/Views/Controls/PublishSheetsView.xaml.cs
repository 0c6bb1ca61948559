/*
 * Code-behind for the publish sheets control, which only loads its XAML through
 * `InitializeComponent`.
 */
using PriraTix.JalsaBex.Addins.Common.Views;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;


namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views.Controls;

/// <summary>
/// Interaction logic for PublishSheetsView.xaml
/// </summary>
public partial class PublishSheetsView : UserControl
{
    public PublishSheetsView()
    {
        InitializeComponent();
    }
}
