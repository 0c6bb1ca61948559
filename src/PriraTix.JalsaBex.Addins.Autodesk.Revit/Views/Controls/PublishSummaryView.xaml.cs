/*
 * Code-behind for the publish summary control. It exposes a bindable title and loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views.Controls;

/// <summary>
/// Interaction logic for PublishSummaryView.xaml
/// </summary>
public partial class PublishSummaryView : UserControl
{
    /// <summary>
    /// A dependency property, so `Title` can be bound or styled from XAML. Its default is an empty
    /// string.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = 
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(PublishSummaryView), new PropertyMetadata(""));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public PublishSummaryView()
    {
        InitializeComponent();
    }
}
