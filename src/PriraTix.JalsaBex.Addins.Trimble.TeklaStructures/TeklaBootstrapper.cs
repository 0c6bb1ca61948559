/*
 * Sets up the container for the Tekla Structures add-in on top of the common bootstrapper: it
 * registers the Tekla services, then creates the command manager.
 */
using System.Reflection;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using Unity;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures
{
	public class TeklaBootstrapper : CommonBootstrapper
	{
		public TeklaBootstrapper() : base(Assembly.GetExecutingAssembly())
		{
		}

		/// <summary>
		/// All of these are singletons, so every consumer shares one TeklaClient and therefore one
		/// model connection.
		/// </summary>
		protected override void PerformSpecificInitialization()
		{
			Container.RegisterSingleton<TeklaClient>();
			Container.RegisterSingleton<IWindowManager, TeklaWindowManager>();
			Container.RegisterSingleton<IModelInformationProvider, TeklaModelInformationProvider>();
			Container.RegisterSingleton<AddinReferenceBase, TeklaAddinReference>();
			Container.RegisterSingleton<IVisibleClashSpheres, NullVisibleClashSpheres>();
			Container.RegisterSingleton<TeklaCommandManager>();
		}

		/// <summary>
		/// Creates the Tekla commands and joins them to the panel's view model, registered by now.
		/// </summary>
		protected override void OnInitialized()
		{
			// The container keeps the singleton instance, so the returned reference is not needed
			// here.
			Container.Resolve<TeklaCommandManager>();
		}
	}
}
