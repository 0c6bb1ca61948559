/*
 * Backs the add-in's user settings dialog. It loads the current user's stored add-in settings into
 * editable properties, with a fallback for each missing value, and exposes save, cancel and reset
 * commands. Feature flags from the add-in reference decide which options are offered. Save copies
 * every property back into AddinSettings, stores the validator options, then sends the settings
 * through the API client. ResetDefaults pulls values from the user's default settings instead.
 * Cancel and Save end by setting DialogResult.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
public class UserApplicationSettingsViewModel : ViewModel
{
        private readonly IApiContextFactory apiContext;
        private readonly SupportedFeatures supportedFeatures;

        public IJalsaBexApiClient ApiClient { get; }

        public string ApplicationName { get; set; }

        public bool ArePinpointsOverlaysEnabled { get; }
        public bool AreClashesToIssuesEnabled { get; }
        public bool IsCollaborationMenuEnabled { get; }

        private bool showViewpointDebuggingTab;
        /// <summary>
        /// Setting true takes effect only when the ViewInModelDebugSettings feature is supported.
        /// Setting false is ignored, so once on the flag stays on, and no change notification is
        /// raised.
        /// </summary>
        public bool IsViewInModelDebugSettingEnabled
        {
            get => showViewpointDebuggingTab;
            set
            {
                if (value)
                {
                    if (supportedFeatures.IsSupported(AddinFeature.ViewInModelDebugSettings))
                    {
                        showViewpointDebuggingTab = true;
                    }
                }
            }
        }

        public UserAddinSettings AddinSettings { get; }
        public UserAddinSettings DefaultAddinSettings { get; }
        public ViewInModelBehaviorViewModel ViewInModelBehaviorViewModel { get; }
        public ViewInModelValidatorViewModel ViewInModelValidatorViewModel { get; }

        private bool excludeSpheresFromModelOnSave;
        public bool ExcludeSpheresFromModelOnSave
        {
            get { return excludeSpheresFromModelOnSave; }
            set
            {
                excludeSpheresFromModelOnSave = value;
                OnPropertyChanged(nameof(ExcludeSpheresFromModelOnSave));
            }
        }

        private bool showClashSpheresAsBillboardsInsteadOfSphere;
        public bool ShowClashSpheresAsBillboardsInsteadOfSphere
        {
            get { return showClashSpheresAsBillboardsInsteadOfSphere; }
            set
            {
                showClashSpheresAsBillboardsInsteadOfSphere = value;
                OnPropertyChanged(nameof(ShowClashSpheresAsBillboardsInsteadOfSphere));
            }
        }

        private bool arePinpointsVisibleByDefault;
        public bool ArePinpointsVisibleByDefault
        {
            get { return arePinpointsVisibleByDefault; }
            set
            {
                arePinpointsVisibleByDefault = value;
                OnPropertyChanged(nameof(ArePinpointsVisibleByDefault));
            }
        }

        private bool includeViewpointViewState;
        public bool IncludeViewpointViewState
        {
            get { return includeViewpointViewState; }
            set
            {
                includeViewpointViewState = value;
                OnPropertyChanged(nameof(IncludeViewpointViewState));
            }
        }
        private bool includeClashesToIssuesViewState;
        public bool IncludeClashesToIssuesViewState
        {
            get { return includeClashesToIssuesViewState; }
            set
            {
                includeClashesToIssuesViewState = value;
                OnPropertyChanged(nameof(IncludeClashesToIssuesViewState));
            }
        }

        private ClashOversizeGroupsPublishOption clashOversizeGroupsPublishOption;
        public ClashOversizeGroupsPublishOption ClashOversizeGroupsPublishOption
        {
            get { return clashOversizeGroupsPublishOption; }
            set
            {
                // Choosing KeepAllInSameModel first restores the threshold stored in
                // AddinSettings, discarding any edited value. AddinSettings must therefore be
                // assigned before this setter runs.
                if (value == ClashOversizeGroupsPublishOption.KeepAllInSameModel)
                {
                    this.ClashesToIssuesGroupThreshold = AddinSettings.ClashesToIssuesGroupThreshold;
                }
                this.clashOversizeGroupsPublishOption = value;
                OnPropertyChanged(nameof(ClashOversizeGroupsPublishOption));
            }
        }

        private int clashesToIssuesGroupThreshold;
        public int ClashesToIssuesGroupThreshold
        {
            get { return clashesToIssuesGroupThreshold; }
            set
            {
                clashesToIssuesGroupThreshold = value;
                OnPropertyChanged(nameof(ClashesToIssuesGroupThreshold));
            }
        }

        public int ErrorCount { get; set; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ResetDefaultsCommand { get; }

        /// <summary>
        /// Builds the commands only. Save stays disabled while ErrorCount is not zero. Because Save
        /// is wrapped in an Action, Execute returns at its first await rather than when saving
        /// ends.
        /// </summary>
        public UserApplicationSettingsViewModel()
        {
            SaveCommand = new RelayCommand(async () => await Save(), o => ErrorCount == 0);
            CancelCommand = new RelayCommand(Cancel, o => true);
            ResetDefaultsCommand = new RelayCommand(ResetDefaults, o => true);
        }
        /// <summary>
        /// Chains to the parameterless constructor so the commands exist however the object is
        /// built.
        /// </summary>
        public UserApplicationSettingsViewModel(IJalsaBexApiClient apiClient, ICurrentUserProvider currentUserProvider, AddinReferenceBase addinReference, IApiContextFactory apiContext, IDialogService dialogService, ViewInModelValidatorViewModel viewInModelValidatorViewModel) : this()
        {
            this.apiContext = apiContext;

            this.ApiClient = apiClient;
            this.supportedFeatures = addinReference.SupportedFeatures;
            this.ApplicationName = addinReference.AddinType.GetDescriptionAttribute();
            // Receives the view-in-model settings even when they are null; in that case that view
            // model keeps its own field defaults.
            this.ViewInModelBehaviorViewModel = new ViewInModelBehaviorViewModel(currentUserProvider.CurrentUser.UserAddinSettings?.ViewInModelSettings, supportedFeatures);
            // When the user has stored settings, AddinSettings is that same instance, so Save
            // edits it in place.
            this.AddinSettings = currentUserProvider.CurrentUser.UserAddinSettings ?? new UserAddinSettings();
            // Fallbacks when nothing is stored: billboards off, pinpoints visible (only an
            // explicit false hides them), viewpoint view state included, clashes view state
            // excluded, and spheres excluded on save.
            this.showClashSpheresAsBillboardsInsteadOfSphere = currentUserProvider.CurrentUser.UserAddinSettings?.ShowClashSpheresAsBillboardsInsteadOfSpheres == true;
            this.arePinpointsVisibleByDefault = currentUserProvider.CurrentUser.UserAddinSettings?.ArePinpointsVisibleByDefault != false;
            this.includeViewpointViewState = currentUserProvider.CurrentUser.UserAddinSettings?.IncludeViewpointViewState ?? true;
            this.includeClashesToIssuesViewState = currentUserProvider.CurrentUser.UserAddinSettings?.IncludeClashesToIssuesViewState ?? false;
            this.DefaultAddinSettings = currentUserProvider.CurrentUser.DefaultUserAddinSettings;
            this.excludeSpheresFromModelOnSave = currentUserProvider.CurrentUser.UserAddinSettings?.ExcludeSpheresFromModelOnSave ?? true;

            this.ArePinpointsOverlaysEnabled = supportedFeatures.IsSupported(AddinFeature.PinpointOverlays);
            this.AreClashesToIssuesEnabled = supportedFeatures.IsSupported(AddinFeature.ClashesToIssues);
            this.IsCollaborationMenuEnabled = supportedFeatures.IsSupported(AddinFeature.ExcludeSpheresFromModel);
            this.ViewInModelValidatorViewModel = viewInModelValidatorViewModel;
            // Must follow the assignment of AddinSettings, which this setter may read. If the
            // stored option is KeepAllInSameModel, the threshold is copied from AddinSettings
            // here. The next line then sets it again from the same source, or to 100.
            this.ClashOversizeGroupsPublishOption = currentUserProvider.CurrentUser.UserAddinSettings?.ClashOversizeGroupsPublishOption ?? ClashOversizeGroupsPublishOption.SplitIntoSeveralModels;
            this.ClashesToIssuesGroupThreshold = currentUserProvider.CurrentUser.UserAddinSettings?.ClashesToIssuesGroupThreshold ?? 100;
        }

        private void Cancel()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Every edited property is copied into AddinSettings before the network call, so the
        /// shared instance holds the new values even if the call fails.
        /// </summary>
        private async Task Save()
        {
            this.AddinSettings.ViewInModelSettings = this.ViewInModelBehaviorViewModel.ExportViewInModelSettings();
            this.AddinSettings.ArePinpointsVisibleByDefault = this.ArePinpointsVisibleByDefault;
            this.AddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres = this.ShowClashSpheresAsBillboardsInsteadOfSphere;
            this.AddinSettings.IncludeViewpointViewState = this.IncludeViewpointViewState;
            AddinSettings.IncludeClashesToIssuesViewState = IncludeClashesToIssuesViewState;
            this.AddinSettings.ExcludeSpheresFromModelOnSave = this.ExcludeSpheresFromModelOnSave;
            this.AddinSettings.ClashOversizeGroupsPublishOption = this.ClashOversizeGroupsPublishOption;
            this.AddinSettings.ClashesToIssuesGroupThreshold = this.ClashesToIssuesGroupThreshold;
            try
            {
                // Validator options are saved before the API call, so they persist even when that
                // call throws. On success DialogResult becomes true. On any exception the error is
                // shown and DialogResult is set to null rather than false.
                this.ViewInModelValidatorViewModel.SaveOptions();
                await ApiClient.SaveUserAddinSettings(apiContext.CreateHubApiContext(), AddinSettings);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                this.DisplayUnhandledException(Resources.Error_Unexpected, ex);
                DialogResult = null;
            }
        }

        /// <summary>
        /// Only updates the editable properties; nothing is stored until Save runs.
        /// IncludeViewpointViewState uses Value, so the defaults must carry a value for it or
        /// InvalidOperationException is thrown. ExcludeSpheresFromModelOnSave falls back to true.
        /// </summary>
        private void ResetDefaults()
        {
            this.ShowClashSpheresAsBillboardsInsteadOfSphere = this.DefaultAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres;
            this.ArePinpointsVisibleByDefault = this.DefaultAddinSettings.ArePinpointsVisibleByDefault;
            this.IncludeViewpointViewState = this.DefaultAddinSettings.IncludeViewpointViewState.Value;
            this.IncludeClashesToIssuesViewState = this.DefaultAddinSettings.IncludeClashesToIssuesViewState;
            this.ExcludeSpheresFromModelOnSave = this.DefaultAddinSettings.ExcludeSpheresFromModelOnSave.GetValueOrDefault(true);
            this.ViewInModelBehaviorViewModel.SetDefaults(this.DefaultAddinSettings.ViewInModelSettings);
            // Set before the threshold. If the default option is KeepAllInSameModel, the setter
            // copies the stored threshold, and the next line then replaces it with the default
            // one.
            this.ClashOversizeGroupsPublishOption = this.DefaultAddinSettings.ClashOversizeGroupsPublishOption;
            this.ClashesToIssuesGroupThreshold = this.DefaultAddinSettings.ClashesToIssuesGroupThreshold;
        }
    }
}
