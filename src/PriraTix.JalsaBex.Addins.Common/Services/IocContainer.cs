/*
 * Builds the add-in's single shared Unity container. Configure registers the UI dispatcher,
 * platform services, providers, authentication and API clients, views, view models and the
 * permission services, and callers then resolve them from Instance. RegisterSingleton and
 * ContainerControlledLifetimeManager entries yield one instance for the container's life, while
 * plain RegisterType entries yield a new instance per resolve. Constructor parameters, such as
 * PermissionService's Dispatcher, are filled from these registrations, so Configure has to run
 * before anything is resolved.
 */
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using PriraTix.JalsaBex.Addins.Common.Views.Page;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.DateTimeProvider;

using Unity;
using Unity.Lifetime;
// ReSharper disable ExplicitCallerInfoArgument

namespace PriraTix.JalsaBex.Addins.Common.Services;

public static class IocContainer
{
    public static readonly IUnityContainer Instance = new UnityContainer();
    private static bool isConfigured;

    /// <summary>
    /// This should be the only place that does IOC registration.
    /// </summary>
    public static void Configure()
    {
        // Dispatcher.CurrentDispatcher belongs to the thread that calls Configure, so this must
        // run on the UI thread. PermissionService posts its command requery and logout work
        // through this dispatcher.
        Instance.RegisterInstance(Dispatcher.CurrentDispatcher);

        Instance.RegisterSingleton<IDateTimeProvider, SystemDateTimeProvider>();
        Instance.RegisterSingleton<IFileService, WpfFileService>();
        Instance.RegisterSingleton<IDialogService, WpfDialogService>();
        Instance.RegisterSingleton<IConfigurationProvider, CommonConfigurationProvider>();
        Instance.RegisterSingleton<LocalSettingsStoreProvider>();
        Instance.RegisterSingleton<ICurrentProjectAndHubContextProvider, CurrentProjectAndHubContextProvider>();
        Instance.RegisterSingleton<ICurrentUserProvider, CurrentUserProvider>();
        Instance.RegisterSingleton<OauthCredentialCache>();
        Instance.RegisterSingleton<OAuthTokenRefreshService>();
        Instance.RegisterSingleton<UpdateCheckService>();
        // Transient: each resolve, and each class taking this in its constructor, gets its own
        // factory.
        Instance.RegisterType<IApiContextFactory, ApiContextFactory>();
        Instance.RegisterType<ISharedSettingsProvider, SharedSettingsRegistryProvider>();

        // The concrete client is registered first with a container-controlled lifetime, and the
        // next line maps the interface onto that concrete type.
        Instance.RegisterType<JalsaBexApiClient>(new ContainerControlledLifetimeManager());
        Instance.RegisterType<IJalsaBexApiClient, JalsaBexApiClient>();

        Instance.RegisterSingleton<IfcUploader>();
        Instance.RegisterSingleton<IFeatureFlagsCache, FeatureFlagsCache>();

        // Register some views
        Instance.RegisterSingleton<IssuesList>();
        Instance.RegisterSingleton<PointLocationOperationPage>();

        Instance.RegisterType<JalsaBexUserControl>(new ContainerControlledLifetimeManager());

        Instance.RegisterSingleton<IPageNavigator, JalsaBexUserControl>();

        Instance.RegisterSingleton<ISessionManager, SessionManager<LoginViewModel>>();

        Instance.RegisterSingleton<LoginViewModel>();
        Instance.RegisterSingleton<LogoutViewModel>();
        Instance.RegisterSingleton<UpdateInformationViewModel>();

        Instance.RegisterType<NkPermissionClient>(new ContainerControlledLifetimeManager());
        Instance.RegisterType<INkPermissionClient, NkPermissionClient>();
        Instance.RegisterType<JalsaBexApiAuthenticator>();
        Instance.RegisterSingleton<IPermissionService, PermissionService>();

        isConfigured = true;
    }
}
