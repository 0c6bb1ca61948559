/*
 * Drives the add-in's sign-in screen. On first activation it tries a silent login with a stored
 * password credential. Otherwise the login command opens a browser login against the selected
 * environment's identity server and waits for the result. Both paths put tokens into the
 * credential cache and then run one shared completion step: reset the API base URL, check for
 * updates, mark the session authenticated, load hubs and navigate to the page and view model given
 * as type arguments. Failures clear the current user and show an error panel on the login page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Authentication;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Data.Exceptions;
using Duende.IdentityModel.OidcClient;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Fixes the page shown after login to IssuesList with JalsaBexViewModel; the constructor only
    /// forwards its dependencies to the generic base.
    /// </summary>
    public class LoginViewModel : LoginViewModel<IssuesList, JalsaBexViewModel>
    {
        public LoginViewModel(JalsaBexViewModel jalsaBexViewModel, IPageNavigator pageNavigator, 
                              IJalsaBexApiClient apiClient, OAuthTokenRefreshService tokenRefreshService,
                              ICurrentUserProvider currentUserProvider, AddinReferenceBase addinReference,
                              UpdateInformationViewModel updateInformationViewModel,
                              UpdateCheckService updateCheckService, IConfigurationProvider configurationProvider,
                              OauthCredentialCache credentialCache, IWindowManager windowManager, 
                              ISessionManager sessionManager, ISharedSettingsProvider sharedSettingsProvider) 
                     : base(jalsaBexViewModel, pageNavigator, apiClient, tokenRefreshService, currentUserProvider,
                            addinReference, updateInformationViewModel, updateCheckService, configurationProvider,
                            credentialCache, windowManager, sessionManager, sharedSettingsProvider)
        {
            
        }
    }

    /// <summary>
    /// TNextPage and TNextViewModel are the page and view model that CompleteLogin navigates to
    /// once authentication succeeds.
    /// </summary>
    public class LoginViewModel<TNextPage, TNextViewModel> : ViewModel, IActivatable where TNextPage : Page 
                                                                                    where TNextViewModel : ViewModel
    {
        private readonly JalsaBexViewModel                   jalsaBexViewModel;
        private readonly IPageNavigator                      pageNavigator;
        private readonly IJalsaBexApiClient                  apiClient;
        private readonly OAuthTokenRefreshService            tokenRefreshService;
        private readonly ICurrentUserProvider                currentUserProvider;
        private readonly UpdateInformationViewModel          updateInformationViewModel;
        private readonly UpdateCheckService                  updateCheckService;
        private readonly IConfigurationProvider              configurationProvider;
        private readonly OauthCredentialCache                credentialCache;
        private readonly IWindowManager                      windowManager;
        private readonly ISessionManager                     sessionManager;
        private readonly ISharedSettingsProvider             sharedSettingsProvider;
        /// <summary>
        /// Makes sure the silent saved-credential login is attempted only on the first Activate
        /// call of this instance.
        /// </summary>
        private          bool                                hasBeenActivatedBefore;
        private          bool                                isBusy;
        /// <summary>
        /// While true, LoginCommand cannot execute, so a second press cannot start another login
        /// while the URL is being built.
        /// </summary>
        private          bool                                isGeneratingLoginUrl;
        /// <summary>
        /// Stays non-null while a browser login is waiting for its callback; pressing login again
        /// then reopens this URL instead of starting a new flow.
        /// </summary>
        private          string                              currentLoginUrl;
        /// <summary>
        /// Keeps the last client even after its using block disposes it, so ExecuteLoginAsync can
        /// compare its BaseUrl and stop its pending operation.
        /// </summary>
        private          LoginIdentityClient                 identityClient;

        public IAsyncCommand LoginCommand { get; }
        public string        CurrentVersion => updateInformationViewModel.CurrentVersion.ToString();

        public JalsaBexInstallLocation InstallLocationType { get; }

        public bool IsInternalModeEnabled { get; }
        public ICollection<EnvironmentConfiguration> Environments { get; private set; }
        public bool HasMultipleEnvironments => Environments.Count > 1;
        
        public ErrorPanelViewModel ErrorPanelViewModel { get; set; }

        public EnvironmentConfiguration SelectedEnvironment
        {
            get => configurationProvider.ActiveEnvironment;
            // SignUpUrl is raised as well because it is built from the selected environment's
            // identity server address.
            set
            {
                configurationProvider.SetEnvironment(value);
                sharedSettingsProvider.SetLastEnvironmentUniqueId(value.UniqueId);
                OnPropertyChanged(nameof(SelectedEnvironment));
                OnPropertyChanged(nameof(SignUpUrl));
            }
        }

        /// <summary>
        /// With no active environment the null-conditional gives an empty prefix, so the result is
        /// only the sign-up resource path.
        /// </summary>
        public string SignUpUrl => $"{SelectedEnvironment?.BaseIdentityServerAddress}{Resources.Url_SignUp}";

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (value == isBusy) return;
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The setter raises CanExecuteChanged so the login button's enabled state follows this
        /// flag.
        /// </summary>
        private bool IsGeneratingLoginUrl
        {
            get => isGeneratingLoginUrl;
            set
            {
                if (isGeneratingLoginUrl == value) return;
                isGeneratingLoginUrl = value;
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Leaves every dependency, LoginCommand and Environments unset, and only switches internal
        /// mode on for the designer.
        /// </summary>
        public LoginViewModel() // Used for Xaml design-time previewing
        {
            IsInternalModeEnabled = true;
        }

        public LoginViewModel(JalsaBexViewModel jalsaBexViewModel, IPageNavigator pageNavigator, 
                              IJalsaBexApiClient apiClient, OAuthTokenRefreshService tokenRefreshService,
                              ICurrentUserProvider currentUserProvider, AddinReferenceBase addinReference,
                              UpdateInformationViewModel updateInformationViewModel, 
                              UpdateCheckService updateCheckService, 
                              IConfigurationProvider configurationProvider, OauthCredentialCache credentialCache,
                              IWindowManager windowManager, ISessionManager sessionManager,
                              ISharedSettingsProvider sharedSettingsProvider)
        {
            this.jalsaBexViewModel            = jalsaBexViewModel;
            this.pageNavigator                = pageNavigator;
            this.apiClient                    = apiClient;
            this.tokenRefreshService          = tokenRefreshService;
            this.currentUserProvider          = currentUserProvider;
            this.updateInformationViewModel   = updateInformationViewModel;
            this.updateCheckService           = updateCheckService;
            this.configurationProvider        = configurationProvider;
            this.credentialCache              = credentialCache;
            this.windowManager                = windowManager;
            this.sessionManager               = sessionManager;
            this.sharedSettingsProvider       = sharedSettingsProvider;
            // SetupEnvironments runs last because it reads configurationProvider,
            // sharedSettingsProvider and IsInternalModeEnabled, which must already be assigned.
            InstallLocationType = addinReference.InstallDirectoryInfo.LocationType;
            IsInternalModeEnabled = RegistryHelper.GetIsInternalMode();
            // Exceptions escaping ExecuteLoginAsync go to HandleExplicitLoginException, which
            // resets user state and shows the error panel.
            LoginCommand = new AsyncCommand(ExecuteLoginAsync, o => !IsGeneratingLoginUrl, HandleExplicitLoginException);
            ErrorPanelViewModel = new ErrorPanelViewModel();
            SetupEnvironments();
        }

        /// <summary>
        /// IsBusy is cleared in a continuation, so it resets whether the silent login succeeds or
        /// faults. SafeFireAndForget keeps Activate from waiting on the network.
        /// </summary>
        public void Activate()
        {
            if (!hasBeenActivatedBefore)
            {
                IsBusy = true;
                TryLoginUsingSavedCredentialAsync().ContinueWith(t => IsBusy = false).SafeFireAndForget();
                hasBeenActivatedBefore = true;
            }
        }

        /// <summary>
        /// Returns true only when a stored credential with a password exists and the token request
        /// succeeds. A later failure in CompleteLogin is handled here and still returns true, so
        /// callers do not fall back to interactive login.
        /// </summary>
        private async Task<bool> TryLoginUsingSavedCredentialAsync()
        {
            OAuthTokenResponse tokenResponse = null;
            // The key is derived from the active environment's id, so each environment has its own
            // stored credential.
            string credentialStorageKey = CredentialStorage.GetInteractiveCredentialStorageKey(configurationProvider
                .ActiveEnvironment.UniqueId);
            var credential = CredentialStorage.GetStoredCredentials(credentialStorageKey);
            if (credential?.ContainsPassword == true)
            {
                try
                {
                    // Shows the progress page before the network request so the user sees activity
                    // while the token is fetched.
                    NavigateToPage<LoginInProgressPage>();
                    tokenResponse = await tokenRefreshService.RequestToken(credential);
                    credentialCache.Set(tokenResponse, credential.StorageKey);
                }
                catch (Exception)
                {
                    // Clearing the stored credential after a failed token request stops the next
                    // attempt from retrying the same credential.
                    CredentialStorage.Clear(credentialStorageKey);
                    pageNavigator.NavigateToPage<LoginPage, LoginViewModel>();
                }
            }

            if (tokenResponse != null)
            {
                // Completion errors are handled here instead of propagating, which lets the method
                // still report that a token was obtained.
                try { await CompleteLogin(); }
                catch (Exception e) { HandleExplicitLoginException(e); }
            }

            return tokenResponse != null;
        }

        /// <summary>
        /// Three cases. If the selected environment now points at a different identity server, the
        /// pending browser flow is stopped and its URL dropped. If a URL is still pending, the
        /// browser is reopened at it. Otherwise the silent login is tried first and the interactive
        /// one only if that fails.
        /// </summary>
        private async Task ExecuteLoginAsync()
        {
            bool isChangingIdentityServer = identityClient != null &&
                                            identityClient.BaseUrl != SelectedEnvironment.BaseIdentityServerAddress;
            if (isChangingIdentityServer)
            {
                identityClient.StopOperation();
                currentLoginUrl = null;
            }

            if (currentLoginUrl != null)
            {
                Process.Start(new ProcessStartInfo { FileName = currentLoginUrl, UseShellExecute = true });
            }
            else
            {
                bool wasSuccessful = await TryLoginUsingSavedCredentialAsync();
                if (!wasSuccessful)
                {
                    await LoginAsync();
                }
            }
        }

        /// <summary>
        /// The flag disables the command until the login URL exists. It is then cleared, so a
        /// second press during the wait reopens the same URL via ExecuteLoginAsync.
        /// </summary>
        private async Task LoginAsync()
        {
            IsGeneratingLoginUrl = true;
            try
            {
                // Clears any error left from a previous attempt before the new one starts.
                ErrorPanelViewModel.Title = null;
                ErrorPanelViewModel.Exception = null;
                // The field is assigned inside the using statement, so the client is disposed at
                // the end of the block but stays referenced for later comparison.
                using (identityClient = new LoginIdentityClient(SelectedEnvironment.BaseIdentityServerAddress,
                                                                new NetworkListenerFactory(), configurationProvider))
                {
                    currentLoginUrl = await identityClient.StartLoginAsync();
                    IsGeneratingLoginUrl = false;

                    Process.Start(new ProcessStartInfo { FileName = currentLoginUrl, UseShellExecute = true });
                    // Waits until the identity client returns a result from the browser flow.
                    LoginResult loginResult = await identityClient.CompleteLoginAsync();

                    // A null result ends the attempt without an error and without navigation.
                    if (loginResult == null) 
                        return;

                    // Brings the host window back to the front, because the user finished the
                    // login in the browser.
                    WindowsNativeMethods.SetForegroundWindow(windowManager.MainWindowHandle);
                    WindowsNativeMethods.SetActiveWindow(windowManager.MainWindowHandle);

                    // The thrown LoginException propagates to the command's error handler, which
                    // shows it on the login page.
                    if (loginResult.IsError)
                        throw new LoginException(loginResult.Error);

                    NavigateToPage<LoginInProgressPage>();
                    
                    string credentialStorageKey = 
                        CredentialStorage.GetInteractiveCredentialStorageKey(SelectedEnvironment.UniqueId);

                    credentialCache.Set(loginResult, credentialStorageKey);

                    await CompleteLogin();
                }
            }
            finally
            {
                // Clearing the URL whatever the outcome makes the next press start a fresh flow
                // instead of reopening a finished one.
                currentLoginUrl      = null;
                IsGeneratingLoginUrl = false;
            }
        }

        /// <summary>
        /// If the update check throws, the session is never marked authenticated and no navigation
        /// happens; the exception goes back to the caller.
        /// </summary>
        private async Task CompleteLogin()
        {
            apiClient.ResetBaseUrl();
            await updateCheckService.CheckForUpdates();

            sessionManager.SetIsAuthenticated(true);
            
            jalsaBexViewModel.LoadHubs();

            pageNavigator.NavigateToPage<TNextPage, TNextViewModel>();
        }

        /// <summary>
        /// Resets the current user, the active user and the session flag together, so no partly
        /// signed-in state remains. It then shows a generic title with the exception as detail.
        /// </summary>
        private void HandleExplicitLoginException(Exception exception)
        {
            currentUserProvider.SetCurrentUserModel(null);
            jalsaBexViewModel.SetActiveUser(null);
            sessionManager.SetIsAuthenticated(false);
                
            ErrorPanelViewModel.Title     = Resources.LoginViewModel_GenericLoginErrorMessage;
            ErrorPanelViewModel.Exception = exception;
            NavigateToPage<LoginPage>();
        }

        /// <summary>
        /// After the list is built, the environment whose id was saved last is selected, else the
        /// first one in the list. For example, a saved internal environment id missing from the
        /// production-only list falls back to production. Assigning through SelectedEnvironment
        /// also applies the choice to the configuration provider and saves its id back.
        /// </summary>
        private void SetupEnvironments()
        {
            if (configurationProvider.UseConfiguredEnvironment)
            {
                // If all environments are configured in some way and there is only one supported configuration, there
                // is no need to prompt the user for the environment.
                configurationProvider.SetEnvironmentToConfigured();
                Environments = new[] { configurationProvider.ActiveEnvironment };
            }
            else if (IsInternalModeEnabled)
            {
                // In internal mode every known environment is offered, so HasMultipleEnvironments
                // can become true and allow a choice.
                Environments = EnvironmentHelper.GetAllEnvironments();
            }
            else
            {
                Environments   = new[] { EnvironmentHelper.ProductionEnvironment };
            }
            
            // Get the last environment used (it will be the active environment from statup\or set by the config file)
            string lastEnvironmentUniqueId = sharedSettingsProvider.GetLastEnvironmentUniqueId();
            // Select the last environment or default to the first environment\active environment
            SelectedEnvironment = Environments.FirstOrDefault(env => env.UniqueId == lastEnvironmentUniqueId) ?? Environments.FirstOrDefault();
        }
    }
}
