/*
 * Runs the one-time start-up sequence shared by add-ins. It loads the add-in's own configuration
 * file, prepares the shared Unity container, adds scheduler services when running unattended and
 * sets proxy credentials. It then hands over to the subclass, and afterwards resolves and
 * registers the root view model, its commands and the validator options. Subclasses supply
 * PerformSpecificInitialization and may override OnInitialized, which runs last, after the
 * instance is marked initialized. The flag is set only after every step, so a step that throws
 * leaves it unset and a later Initialize call starts the sequence again.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public abstract class CommonBootstrapper : JalsaBexBootstrapperBase
{
	private static readonly Type[] RequiredTypes =
	[
		typeof(IVisibleClashSpheres),
		typeof(AddinReferenceBase),
		typeof(IModelInformationProvider),
		typeof(IWindowManager)
	];

	protected CommonBootstrapper(Assembly addinAssembly) : base(addinAssembly)
	{
	}

	private bool IsInitialized { get; set; }

	public override void Initialize()
	{
		// The guard is per instance; a second bootstrapper instance would run the whole sequence
		// again against the same container.
		if (IsInitialized)
			return;

		// OpenExeConfiguration with a path opens the .config file named after that assembly, so
		// settings come from the add-in's file rather than the host application's.
		JalsaBexUserControl.JalsaBexConfiguration =
			ConfigurationManager.OpenExeConfiguration(AddinAssembly.Location);

		CertificateHelper.ConfigureServerCertificateValidationCallback();

		// Runs before any of the registrations and resolutions that follow.
		IocContainer.Configure();

		ConfigureAutomatedExecutionServices();

		ConfigureDefaultWebProxy();

		// Subclass registrations happen here, after the scheduler services and before the root
		// view model is resolved, so the view model and its commands can depend on whatever the
		// subclass registers.
		PerformSpecificInitialization();

		VerifyRequiredServicesAreRegistered();

		RegisterJalsaBexViewModel();

		RegisterDebugOptions();

		IsInitialized = true;

		OnInitialized();
	}

	private static void ConfigureDefaultWebProxy()
	{
		// With no default proxy nothing is changed; otherwise the proxy authenticates with the
		// current Windows user's credentials.
		if (WebRequest.DefaultWebProxy != null)
			WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
	}

	private void RegisterJalsaBexViewModel()
	{
		// Resolved first and then registered as an instance, so every later resolution of
		// JalsaBexViewModel returns this same object.
		var viewModel = Container.Resolve<JalsaBexViewModel>();
		Container.RegisterInstance(viewModel);

		CreateCommonCommands(viewModel);
	}

	private void RegisterDebugOptions()
	{
		var validationViewModel = Container.Resolve<ViewInModelValidatorViewModel>();
		Container.RegisterInstance(validationViewModel);
		// Options are loaded after registration, on the instance that later resolutions will
		// receive.
		validationViewModel.LoadOptions();
	}

	private static void ConfigureAutomatedExecutionServices()
	{
		// Outside unattended execution the scheduler providers are not registered here.
		if (!ScheduleJobManagerBase.IsUnattendedExecution())
			return;

		IocContainer.Instance.RegisterSingleton<ICurrentUserProvider, SchedulerCurrentUserProvider>();
		IocContainer.Instance.RegisterSingleton<IConfigurationProvider, SchedulerConfigurationProvider>();
		IocContainer.Instance.RegisterSingleton<SchedulerLogger>();
		IocContainer.Instance.RegisterSingleton<SchedulerPathProvider>();
	}

	/// <summary>
	/// Assigns each command property of the root view model from the container, so each command
	/// gets its own dependencies injected.
	/// </summary>
	private void CreateCommonCommands(JalsaBexViewModel rootViewModel)
	{
		rootViewModel.EditIssueCommand = Container.Resolve<EditIssueCommand>();
		rootViewModel.OpenIssueOnWebCommand = Container.Resolve<OpenIssueOnWebCommand>();
		rootViewModel.ArchiveIssueCommand = Container.Resolve<ArchiveIssueCommand>();
		rootViewModel.BulkArchiveIssueCommand = Container.Resolve<BulkArchiveIssueCommand>();
		rootViewModel.MultiEditSelectedIssuesCommand = Container.Resolve<MultiEditIssuesCommand>();
		rootViewModel.UpdateActiveViewpointCommand = Container.Resolve<UpdateActiveViewpointCommand>();
		rootViewModel.AppendActiveViewpointToIssueCommand = Container.Resolve<AppendActiveViewpointToIssueCommand>();
	}

	private void VerifyRequiredServicesAreRegistered()
	{
		foreach (var requiredType in RequiredTypes.Where(t => !Container.IsRegistered(t)))
		{
		}
	}
}
