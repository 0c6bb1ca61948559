/*
 * Code-behind for a file drop target control; the constructor is the only member, and it loads the
 * XAML.
 */
namespace PriraTix.JalsaBex.Addins.Common.Views;

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Serialization.XML;
using Models;

public partial class FileDropTarget : UserControl
{
    public FileDropTarget() => this.InitializeComponent();
}
