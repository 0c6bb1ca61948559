/*
 * Backs a clash status synchronization view. It resolves a clash test selector from the IoC
 * container and fills it right away with the available tests, ignoring invalid groups. It also
 * exposes the selector's selected tests and a command that opens the help link. SynchronizeCommand
 * starts unset and is assigned from outside, which raises change notification.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class ClashStatusSyncViewModel : ViewModel
    {
        private ClashTestsSelectorViewModel _clashTestsSelector;
        private ICommand _synchronizeCommand;

        public ClashTestsSelectorViewModel ClashTestSelector
        {
            get => _clashTestsSelector;
            set
            {
                _clashTestsSelector = value;
                OnPropertyChanged(nameof(ClashTestSelector));
            }
        }

        public Uri HelpUri => new Uri(Resources.Synchronizing_Helper_Link);
        public ICommand OpenHelpCommand { get; }

        public ICommand SynchronizeCommand
        {
            get => _synchronizeCommand;
            set
            {
                _synchronizeCommand = value;
                NotifyOfPropertyChange(nameof(SynchronizeCommand));
            }
        }

        /// <summary>
        /// Reads through the current selector, so assigning ClashTestSelector changes which
        /// collection this returns; this property raises no notification of its own.
        /// </summary>
        public ObservableCollection<ClashTestModel> SelectedTests => ClashTestSelector.SelectedTests;

        public ClashStatusSyncViewModel()
        {
            _clashTestsSelector = IocContainer.Instance.Resolve<ClashTestsSelectorViewModel>();
            _clashTestsSelector.RefreshClashTests(ignoreInvalidGroups: true);
            
            OpenHelpCommand = new RelayCommand(()=>
            {
                // Hands the help address to Process.Start as the start target.
                Process.Start(new ProcessStartInfo(HelpUri.AbsoluteUri)); 
            });
        }
    }
}
