/*
 * Base for add-in bootstrappers. It records the add-in assembly and exposes IocContainer.Instance
 * as Container, leaving Initialize and the add-in-specific step to subclasses. OnInitialized is an
 * optional hook that does nothing by default.
 */
using System.Reflection;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public abstract class JalsaBexBootstrapperBase
{
	protected IUnityContainer Container;

	protected JalsaBexBootstrapperBase(Assembly addinAssembly)
	{
		AddinAssembly = addinAssembly;
		// The container is taken from IocContainer.Instance rather than created per bootstrapper.
		Container = IocContainer.Instance;
	}

	protected Assembly AddinAssembly { get; }

	protected abstract void PerformSpecificInitialization();

	public abstract void Initialize();

	protected virtual void OnInitialized()
	{
	}
}
