using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using Unity;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures
{
	/// <summary>
	/// The Tekla Structures add-in runs beside Tekla Structures, connected to its open model: its main window shows the JalsaBex panel.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application application = new Application();
			// The bootstrapper must run before anything is resolved from the container.
			new TeklaBootstrapper().Initialize();
			JalsaBexUserControl jalsaBexUserControl = IocContainer.Instance.Resolve<JalsaBexUserControl>();
			jalsaBexUserControl.DataContext = IocContainer.Instance.Resolve<JalsaBexViewModel>();
			// The panel is the window's only content, and the application runs until that window
			// is closed.
			application.Run(new Window { Title = "JalsaBex", Content = jalsaBexUserControl, Width = 450, Height = 700 });
		}
	}
}
