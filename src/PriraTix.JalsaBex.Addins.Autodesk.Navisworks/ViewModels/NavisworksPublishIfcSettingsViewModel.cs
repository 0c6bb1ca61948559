/*
 * Backs the IFC publish settings dialog, where the user replaces the built-in IFC configuration
 * with a bundle file or reverts to it through IIfcConfigurationService. Both actions ask for
 * confirmation through OnShowMessage before changing anything. They then set
 * IsConfigurationOverriden, whose setter refreshes the status text and the last-update description
 * so the dialog reflects the service. Errors are shown as messages instead of propagating to the
 * caller.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksPublishIfcSettingsViewModel : ViewModel
    {
        private readonly IIfcConfigurationService ifcConfigurationService;
        private bool isConfigurationOverriden;
        private string configurationOverrideStatus;
        private string lastConfigurationUpdateDescription;

        /// <summary>
        /// Leaves the service and all three commands null; only the other constructor wires them.
        /// </summary>
        public NavisworksPublishIfcSettingsViewModel()
        {
        }

        /// <summary>
        /// The commands are created first, then IsConfigurationOverriden is set from the service.
        /// That setter also fills the status and timestamp texts, so the dialog opens with current
        /// values.
        /// </summary>
        public NavisworksPublishIfcSettingsViewModel(IIfcConfigurationService ifcConfigurationService)
        {
            this.ifcConfigurationService = ifcConfigurationService;

            RevertToDefaultConfigurationCommand = new RelayCommand(RevertToDefaultConfiguration);
            OverrideConfigurationCommand = new RelayCommand<string>(OverrideConfiguration);
            // Closing sets DialogResult to false and ignores the string argument.
            CloseCommand = new RelayCommand<string>(o => this.DialogResult = false);

            IsConfigurationOverriden = ifcConfigurationService.IsConfigurationOverriden();
        }

        public ICommand CloseCommand { get; }
        public ICommand RevertToDefaultConfigurationCommand { get; }
        public ICommand OverrideConfigurationCommand { get; }

        /// <summary>
        /// The setter raises change notification and recomputes both texts on every assignment,
        /// even when the value is unchanged. The timestamp is read from the service at that moment.
        /// </summary>
        public bool IsConfigurationOverriden
        {
            get => this.isConfigurationOverriden;
            set
            {
                this.isConfigurationOverriden = value;
                NotifyOfPropertyChange("IsConfigurationOverriden");
                this.UpdateConfigurationOverrideStatus();
                this.UpdateConfigurationChangeTimestamp();
            }
        }

        public string ConfigurationOverrideStatus
        {
            get => this.configurationOverrideStatus;
            set
            {
                this.configurationOverrideStatus = value;
                NotifyOfPropertyChange(nameof(this.ConfigurationOverrideStatus));
            }
        }

        public string LastConfigurationUpdateDescription
        {
            get => this.lastConfigurationUpdateDescription;
            set
            {
                this.lastConfigurationUpdateDescription = value;
                NotifyOfPropertyChange(nameof(this.LastConfigurationUpdateDescription));
            }
        }

        /// <summary>
        /// Asks for confirmation only when a custom configuration is already active, then applies
        /// the bundle at the given path. The flag becomes true only if the service call returned
        /// without throwing.
        /// </summary>
        private void OverrideConfiguration(string configurationBundleFilePath)
        {
            if (this.ifcConfigurationService.IsConfigurationOverriden())
            {
                var confirmationResult = OnShowMessage(new ShowMessageEventArgs(
                    Properties.Resources.PublishIfcSettings_ConfirmOverridePreviousCustomConfig_Message,
                    Properties.Resources.PublishIfcSettings_ConfirmOverridePreviousCustomConfig_Title,
                    MessageType.Warning,
                    MessageButton.OKCancel,
                    200));
                if (confirmationResult != MessageResult.OK)
                {
                    return;
                }
            }

            try
            {
                this.ifcConfigurationService.OverrideConfiguration(
                    new IfcConfigurationFileOverride(configurationBundleFilePath));
                this.IsConfigurationOverriden = true;
            }
            catch (IfcConfigurationException exception)
            {
                // Configuration errors show their own message under a dedicated title. Any other
                // exception goes to DisplayUnhandledException below, and in both cases the flag
                // stays as it was.
                OnShowMessage(new ShowMessageEventArgs(
                    exception.Message,
                    Properties.Resources.NavisworksPublishIfcSettingsViewModel_Error_OverrideConfigurationFailed_Title,
                    MessageType.Error,
                    MessageButton.OK,
                    200));
            }
            catch (Exception exception)
            {
                DisplayUnhandledException(Resources.UnexpectedErrorTitle, exception);
            }
        }

        /// <summary>
        /// Always asks for confirmation before reverting. Cancelling changes nothing. Otherwise the
        /// flag is cleared after the try block, so it becomes false whether or not the revert
        /// threw.
        /// </summary>
        private void RevertToDefaultConfiguration()
        {
            var confirmationResult = OnShowMessage(new ShowMessageEventArgs(
                Properties.Resources.PublishIfcSettings_ConfirmRevertToBuiltinConfiguration_Message,
                Properties.Resources.PublishIfcSettings_ConfirmRevertToBuiltinConfiguration_Title,
                MessageType.Warning,
                MessageButton.OKCancel,
                200));
            if (confirmationResult != MessageResult.OK)
            {
                return;
            }

            try
            {
                this.ifcConfigurationService.RevertToBuiltinConfiguration();
            }
            catch (Exception exception)
            {
                DisplayUnhandledException(Resources.UnexpectedErrorTitle, exception);
            }

            this.IsConfigurationOverriden = false;
        }

        /// <summary>
        /// Chooses between the custom and built-in status texts from the cached flag, not by asking
        /// the service again.
        /// </summary>
        private void UpdateConfigurationOverrideStatus()
        {
            if (this.IsConfigurationOverriden)
            {
                this.ConfigurationOverrideStatus =
                    Properties.Resources.PublishIfcSettingsViewModel_ConfigurationOverrideStatusText_Custom;
            }
            else
            {
                this.ConfigurationOverrideStatus =
                    Properties.Resources.PublishIfcSettingsViewModel_ConfigurationOverrideStatusText_Builtin;
            }
        }

        /// <summary>
        /// Recomputed each time the override flag is set, from the service's
        /// LastConfigurationTimestamp formatted by FormatTimestamp.
        /// </summary>
        private void UpdateConfigurationChangeTimestamp()
        {
            this.LastConfigurationUpdateDescription = string.Format(Resources.LastUpdatedWithTimestamp,
                FormatTimestamp(this.ifcConfigurationService.LastConfigurationTimestamp));
        }

        /// <summary>
        /// A null timestamp becomes Resources.Never. A timestamp from today shows only the time in
        /// the current culture's long time format. Any other day uses the fixed year-month-day and
        /// 24-hour time pattern.
        /// </summary>
        private static string FormatTimestamp(DateTime? timestamp)
        {
            if (!timestamp.HasValue)
            {
                return Resources.Never;
            }

            return timestamp.Value.Date == DateTime.Today
                ? timestamp.Value.ToLongTimeString()
                : timestamp.Value.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
