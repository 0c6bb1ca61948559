/*
 * Backs the scan-for-unlinked-issues view. It holds a clash test selector resolved from the IoC
 * container and exposes its selected tests, a help link, and an IsScanning flag with change
 * notification. The constructor is private: CreateAsync builds the instance and awaits a
 * data-loading refresh of the tests, ignoring invalid groups, before returning it, so callers get
 * a filled model. ScanCommand starts unset and is assigned from outside.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class ScanUnlinkedIssueViewModel : ViewModel
    {
        private ClashTestsSelectorViewModel _clashTestsSelector;
        private ICommand _scanCommand;
        private bool _isScanning;

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                _isScanning = value;
                OnPropertyChanged(nameof(IsScanning));
            }
        }
        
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

        public ICommand ScanCommand
        {
            get => _scanCommand;
            set
            {
                _scanCommand = value;
                NotifyOfPropertyChange(nameof(ScanCommand));
            }
        }
        
        public ObservableCollection<ClashTestModel> SelectedTests => ClashTestSelector.SelectedTests;
        
        /// <summary>
        /// Private so that instances come only through CreateAsync, which awaits the initial
        /// refresh.
        /// </summary>
        private ScanUnlinkedIssueViewModel()
        {
            _clashTestsSelector = IocContainer.Instance.Resolve<ClashTestsSelectorViewModel>();
        }

        public static async Task<ScanUnlinkedIssueViewModel> CreateAsync()
        {
            var viewModel = new ScanUnlinkedIssueViewModel();
            await viewModel.RefreshClashTestsWithData(ignoreInvalidGroups: true);
            
            return viewModel;
        }

        /// <summary>
        /// Refreshes the held selector, reconciling its existing collection instead of replacing
        /// it, so views bound to it stay attached.
        /// </summary>
        public async Task RefreshClashTestsWithData(bool ignoreInvalidGroups) => 
            await _clashTestsSelector.RefreshClashTestsWithData(ignoreInvalidGroups);
    }
}
