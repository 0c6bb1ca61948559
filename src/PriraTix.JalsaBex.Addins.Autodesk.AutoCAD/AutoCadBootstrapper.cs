using System.Reflection;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using Telerik.Windows.Controls;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD
{
	public class AutoCadBootstrapper : CommonBootstrapper
	{
		public AutoCadBootstrapper() : base(Assembly.GetExecutingAssembly())
		{
		}

		protected override void PerformSpecificInitialization()
		{
			// The resolver comes first so types registered and created below can load their
			// dependencies from the add-in folder.
			AssemblyResolver.Initialize(Assembly.GetExecutingAssembly());
			ConfigureSpecificIocRegistrations();
			
			// WPF controls must be initialized to apply their styles to the JalsaBexUserControl
			// If a control is not initilized before the UserControl, its styles won't apply
			new RadGridView();
		}

		private void ConfigureSpecificIocRegistrations()
		{
			Container.RegisterSingleton<IWindowManager, AutoCadWindowManager>();
			Container.RegisterSingleton<IModelInformationProvider, AutoCadInformationProvider>();
			Container.RegisterSingleton<AddinReferenceBase, AutoCadAddinReference>();
			Container.RegisterSingleton<AutoCadCommandManager>();
			Container.RegisterSingleton<OperationQueueManager>();

			// Registered so anything depending on IVisibleClashSpheres resolves in this host.
			Container.RegisterSingleton<IVisibleClashSpheres, NullVisibleClashSpheres>();
		}
	}
}
