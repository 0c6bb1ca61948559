/*
 * Translates a user's stored view-in-model settings into editable booleans and an
 * elements-visibility value, and back again. SetViewInModelSettings reads a settings object into
 * the properties; both construction and SetDefaults use it. ExportViewInModelSettings builds a new
 * settings object from the current values. The Visibility and IsRestoreSavedSectionBoxSupported
 * flags tell the view which options the add-in supports.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ViewInModelBehaviorViewModel : ViewModel
    {
        private readonly SupportedFeatures supportedFeatures;
        /// <summary>
        /// These getters read supportedFeatures on every access, and only the two-argument
        /// constructor assigns it.
        /// </summary>
        public bool VisibilityClashPinpoint => supportedFeatures.IsSupported(AddinFeature.ClashSpheres);
        public bool VisibilityElementVisibility => supportedFeatures.IsSupported(AddinFeature.RestoreElementVisibility);
        public bool VisibilitySectioning => supportedFeatures.IsSupported(AddinFeature.RestoreSectioning);
        public bool VisibilityCameraLocation => supportedFeatures.IsSupported(AddinFeature.RestoreCameraLocation);
        public bool VisibilityViewType => supportedFeatures.IsSupported(AddinFeature.Restore3DViewType);
        public bool IsRestoreSavedSectionBoxSupported => supportedFeatures.IsSupported(AddinFeature.RestoreSavedSectionBox);

        private bool cameraLocationForceZoomAroundRelatedElements;
        public bool CameraLocationForceZoomAroundRelatedElements
        {
            get { return cameraLocationForceZoomAroundRelatedElements; }
            set
            {
                cameraLocationForceZoomAroundRelatedElements = value;
                OnPropertyChanged(nameof(CameraLocationForceZoomAroundRelatedElements));
            }
        }

        private ViewInModelElementsVisibilityType elementsVisibility;
        public ViewInModelElementsVisibilityType ElementsVisibility
        {
            get { return elementsVisibility; }
            set
            {
                elementsVisibility = value;
                OnPropertyChanged(nameof(ElementsVisibility));
            }
        }

        private bool sectionBoxLocationForceAroundSelectedElements;
        public bool SectionBoxLocationForceAroundSelectedElements
        {
            get { return sectionBoxLocationForceAroundSelectedElements; }
            set
            {
                sectionBoxLocationForceAroundSelectedElements = value;
                OnPropertyChanged(nameof(SectionBoxLocationForceAroundSelectedElements));
            }
        }

        private bool viewTypeForceOrtho;
        public bool ViewTypeForceOrtho
        {
            get { return viewTypeForceOrtho; }
            set
            {
                viewTypeForceOrtho = value;
                OnPropertyChanged(nameof(ViewTypeForceOrtho));
            }
        }

        private bool showClashPinpoint;
        public bool ShowClashPinpoint
        {
            get { return showClashPinpoint; }
            set
            {
                showClashPinpoint = value;
                OnPropertyChanged(nameof(ShowClashPinpoint));
            }
        }

        /// <summary>
        /// Reuses the loading path, so passing null leaves every current value unchanged.
        /// </summary>
        public void SetDefaults(UserViewInModelSettings defaultViewInModelSettings)
        {
            SetViewInModelSettings(defaultViewInModelSettings);
        }

        public ViewInModelBehaviorViewModel()
        {

        }
        /// <summary>
        /// Stores the feature flags before loading, then loads from the user's settings, which may
        /// be null.
        /// </summary>
        public ViewInModelBehaviorViewModel(UserViewInModelSettings viewInModelBehavior, SupportedFeatures supportedFeatures)
        {
            this.supportedFeatures = supportedFeatures;
            this.SetViewInModelSettings(viewInModelBehavior);
        }

        /// <summary>
        /// A null argument is skipped entirely, keeping the existing values: false, and the zero
        /// value of ElementsVisibility, right after construction.
        /// </summary>
        private void SetViewInModelSettings(UserViewInModelSettings viewInModelBehavior)
        {
            if (viewInModelBehavior != null)
            {
                this.ShowClashPinpoint = viewInModelBehavior.ShowClashPinpoint;
                // Each enum becomes a bool that is true for one specific value only, so any other
                // value reads as false.
                this.SectionBoxLocationForceAroundSelectedElements = viewInModelBehavior.SectionBoxLocation == ViewInModelSectionBoxLocationType.AroundSelectedElements;
                this.ViewTypeForceOrtho = viewInModelBehavior.ViewType == ViewInModelViewType.Orthogonal;
                this.CameraLocationForceZoomAroundRelatedElements = viewInModelBehavior.CameraLocation == ViewInModelCameraLocationType.AroundModelIssuesRelatedElements;
                this.ElementsVisibility = viewInModelBehavior.ElementsVisibility;
            }
        }

        /// <summary>
        /// Inverts the mapping, with each false bool exported as one fixed alternative. Any loaded
        /// SectionBoxLocation other than AroundSelectedElements comes back as
        /// AroundModelIssuesAndSiteElements, and any non-Orthogonal ViewType comes back as
        /// Perspective. ElementsVisibility and ShowClashPinpoint pass through unchanged, and each
        /// call returns a new object.
        /// </summary>
        public UserViewInModelSettings ExportViewInModelSettings()
        {
            return new UserViewInModelSettings()
            {
                CameraLocation = CameraLocationForceZoomAroundRelatedElements ? ViewInModelCameraLocationType.AroundModelIssuesRelatedElements : ViewInModelCameraLocationType.AroundModelIssuesAndSiteElements,
                ElementsVisibility = ElementsVisibility,
                SectionBoxLocation = SectionBoxLocationForceAroundSelectedElements ? ViewInModelSectionBoxLocationType.AroundSelectedElements : ViewInModelSectionBoxLocationType.AroundModelIssuesAndSiteElements,
                ShowClashPinpoint = ShowClashPinpoint,
                ViewType = ViewTypeForceOrtho ? ViewInModelViewType.Orthogonal : ViewInModelViewType.Perspective
            };
        }
    }
}
