/*
 * Dialog window for PublishViewModel, which passes the view model to WindowBase and then loads the
 * XAML.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views
{
	
	public partial class PublishWindow : WindowBase<PublishViewModel>
	{

		public PublishWindow(PublishViewModel publishViewModel) : base(publishViewModel)
		{
            InitializeComponent();
        }

		
	}
}
