/*
 * Dialog window for PublishSettingsViewModel; its constructor hands the view model to WindowBase
 * before loading the XAML.
 */
using System.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views
{
	
	public partial class PublishSettingsWindow: WindowBase<PublishSettingsViewModel>
	{
        public PublishSettingsWindow(PublishSettingsViewModel viewModel)
        : base(viewModel)
        {
            InitializeComponent();
        }

        
    }
}
