/*
 * Supplies the labels and the cancel command for a point-picking operation. Texts are chosen once
 * at construction from the picker service's picking mode, and cancel is allowed only while picking
 * is in progress.
 */
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Properties;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class PointLocationOperationViewModel : ViewModel
    {
        private readonly IUserPointPickerService userPointPickerService;
        public string OperationDescription { get; private set; }
        public string OperationTitle { get; private set; }
        public string CancelButtonTitle { get; private set; }

        public ICommand CancelCommand { get; }

        public PointLocationOperationViewModel(IUserPointPickerService userPointPickerService)
        {
            this.userPointPickerService = userPointPickerService;
            CancelCommand = new RelayCommand(Cancel, CanCancel);
            InitializeLabels();
        }

        /// <summary>
        /// Labels are read only once, so a mode change after construction is not reflected. A mode
        /// other than CreateIssue or NewViewpoint leaves all three labels null.
        /// </summary>
        private void InitializeLabels()
        {
            if (userPointPickerService.PickingMode == PickingMode.CreateIssue)
            {
                OperationDescription = Resources.PointLocationPanel_CreateLocalizeIssue_Description;
                OperationTitle = Resources.PointLocationPanel_CreateLocalizeIssue_Title;
                CancelButtonTitle = Resources.PointLocationPanel_CreateLocalizeIssue_Cancel;
            }
            else if(userPointPickerService.PickingMode ==  PickingMode.NewViewpoint)
            {
                OperationDescription = Resources.PointLocationPanel_AddManualLocationViewPoint_Description;
                OperationTitle = Resources.PointLocationPanel_AddManualLocationViewPoint_Title;
                CancelButtonTitle = Resources.Cancel;
            }

        }

        /// <summary>
        /// Enables the cancel command only while the picker reports that picking is running.
        /// </summary>
        private bool CanCancel(object obj)
        {
            return userPointPickerService.IsInProgress;
        }

        private void Cancel()
        {
            // Checked again here because Execute can be invoked without a prior CanExecute check,
            // and cancelling is only meaningful while picking runs.
            if (userPointPickerService.IsInProgress)
                userPointPickerService.CancelPicking();
        }
    }
}
