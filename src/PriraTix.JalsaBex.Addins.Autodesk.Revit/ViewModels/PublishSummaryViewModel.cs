/*
 * Turns the current sheet and IFC publish setups into the status texts and active flags of a
 * summary view. Initialize subscribes to the sheets view model's SheetsSetupUpdated and to the
 * selected IFC model mapping's IfcSetupUpdated, then fills the summary once from their present
 * state, since the events only report later changes. Both events and the initial fill go through
 * UpdateSheetsSummary and UpdatePublishIfcSummary, which write the properties below.
 */
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class PublishSummaryViewModel : ViewModel
    {
        private readonly RevitPublishIfcMasterViewModel publishIfcViewModel;
        private readonly PublishSheetsViewModel publishSheetsViewModel;

        private bool isIfcPublishActive;
        private bool isSheetsPublishActive;

        private string summaryIfcPublishStatus;
        private string summaryIfcWillNotPublishReason;
        private string summarySheetsPublishStatus;
        private string summarySheetsWillNotPublishReason;
        private string summarySelectedFileSets;

        public PublishSummaryViewModel(RevitPublishIfcMasterViewModel publishIfcViewModel, PublishSheetsViewModel publishSheetsViewModel)
        {
            this.publishIfcViewModel = publishIfcViewModel;
            this.publishSheetsViewModel = publishSheetsViewModel;
        }

        protected override void Initialize()
        {
            // The handler is attached to the mapping selected at this moment.
            var selectedModel = publishIfcViewModel.SelectedModelMappingViewModel;
            selectedModel.IfcSetupUpdated += PublishIfcViewModel_IfcSetupUpdated;

            publishSheetsViewModel.SheetsSetupUpdated += PublishSheetsViewModel_SheetsSetupUpdated;

            // Seeds the summary now because the events fire only on later changes.
            UpdateSheetsSummary(publishSheetsViewModel.PublishSheetsSetup);
            UpdatePublishIfcSummary(selectedModel.GetIfcSetupUpdatedEventArgs());
        }

        public bool IsIfcPublishActive
        {
            get => isIfcPublishActive;
            set
            {
                // Equal values are ignored so no redundant change notification is sent; the other
                // setters follow the same rule.
                if (value == isIfcPublishActive) return;
                isIfcPublishActive = value;
                NotifyOfPropertyChange(nameof(IsIfcPublishActive));
            }
        }

        public bool IsSheetsPublishActive
        {
            get => isSheetsPublishActive;
            set
            {
                if (value == isSheetsPublishActive) return;
                isSheetsPublishActive = value;
                NotifyOfPropertyChange(nameof(IsSheetsPublishActive));
            }
        }

        public string SummaryIfcPublishStatus
        {
            get => summaryIfcPublishStatus;
            set
            {
                if (value == summaryIfcPublishStatus) return;
                summaryIfcPublishStatus = value;
                NotifyOfPropertyChange(() => SummaryIfcPublishStatus);
            }
        }

        public string SummaryIfcWillNotPublishReason
        {
            get => summaryIfcWillNotPublishReason;
            set
            {
                if (value == summaryIfcWillNotPublishReason) return;
                summaryIfcWillNotPublishReason = value;
                NotifyOfPropertyChange(() => SummaryIfcWillNotPublishReason);
            }
        }

        public string SummarySheetsPublishStatus
        {
            get => summarySheetsPublishStatus;
            set
            {
                if (value == summarySheetsPublishStatus) return;
                summarySheetsPublishStatus = value;
                NotifyOfPropertyChange(nameof(SummarySheetsPublishStatus));
            }
        }

        public string SummarySheetsWillNotPublishReason
        {
            get => summarySheetsWillNotPublishReason;
            set
            {
                if (value == summarySheetsWillNotPublishReason) return;
                summarySheetsWillNotPublishReason = value;
                NotifyOfPropertyChange(nameof(SummarySheetsWillNotPublishReason));
            }
        }

        public string SummarySelectedFileSets
        {
            get => summarySelectedFileSets;
            // Unlike the other setters, this one notifies on every assignment, even of the same
            // text.
            private set
            {
                summarySelectedFileSets = value;
                NotifyOfPropertyChange(nameof(SummarySelectedFileSets));
            }
        }

        private void PublishSheetsViewModel_SheetsSetupUpdated(object sender, SheetsSetupUpdatedEventArgs e)
        {
            UpdateSheetsSummary(e.UpdatedSetup);
        }

        private void UpdateSheetsSummary(PublishSheetsSetupModel sheetsSetup)
        {
            // Sheets count as active only when at least one sheet is selected.
            IsSheetsPublishActive = sheetsSetup.HasAnySheetSelected;

            if (IsSheetsPublishActive)
            {
                // The resource format receives the number of selected sheets, so three selected
                // sheets fill its placeholder with 3.
                SummarySheetsPublishStatus = string.Format(Resources.PublishWindow_Summary_N_SheetsWillBePublished, sheetsSetup.SelectedSheets.Count);
                // The cast picks the object-array overload of string.Join, which joins each file
                // set's ToString result with a comma and space.
                SummarySelectedFileSets = string.Join(", ", (object[])sheetsSetup.SelectedFileSets.ToArray());
            }
            else
            {
                SummarySheetsPublishStatus = Resources.PublishWindow_Label_Summary_Status_Disabled;
                SummarySelectedFileSets = string.Empty;
                // The reason text is set only in this branch; the active branch leaves whatever
                // was there.
                SummarySheetsWillNotPublishReason = Resources.PublishWindow_Label_Summary_SheetsWillNotBePublished_BecauseNoSheetSelected;
            }
        }

        private void PublishIfcViewModel_IfcSetupUpdated(object sender, IfcSetupUpdatedEventArgs e)
        {
            UpdatePublishIfcSummary(e);
        }

        private void UpdatePublishIfcSummary(IfcSetupUpdatedEventArgs args)
        {
            SummaryIfcPublishStatus = args.Status;
            SummaryIfcWillNotPublishReason = args.WillNotPublishIfcReason;
            // Any non-null reason, even an empty string, marks IFC publishing as inactive.
            IsIfcPublishActive = args.WillNotPublishIfcReason == null;
        }
    }
}
