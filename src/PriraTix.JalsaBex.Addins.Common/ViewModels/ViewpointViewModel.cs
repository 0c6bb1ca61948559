/*
 * Wraps one issue viewpoint for the UI and tracks edits to it before they are written back. A
 * constructor takes either a full IssueViewpoint or a ViewpointSummary, copying its fields through
 * the property setters. Those setters raise change notifications and set IsModified. ApplyChanges
 * pushes the edited values back into the wrapped Viewpoint. The hidden and selected element
 * details are loaded on demand: the API client is first asked for download URLs, then the bytes
 * are fetched and deserialized with a compressed data contract serializer.
 */
using System;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Serialization.XML;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using AttributeHelper = PriraTix.ComponentModel.Annotations.Extensions.AttributeHelper;
using SourceType = PriraTix.JalsaBex.Common.SharedTypes.SourceType;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;
using Attachment = JalsaBex.Common.WebAPI.Models.Model.v2.Common.Attachment;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ViewpointViewModel : ViewModel
    {
        #region Methods

        /// <summary>
        /// Runs only when at least one element flag is set. The client and hub context are resolved
        /// from the container on each call. The request context is built from the selected hub id
        /// and Issue's project id and id, so Issue must be set and ViewpointId must have a value.
        /// Both URLs are overwritten on every call.
        /// </summary>
        private async Task LoadElementsUrls()
        {
            if (HasSelectedElements || HasHiddenElements)
            {
                var apiClient = IocContainer.Instance.Resolve<JalsaBexApiClient>();
                var hubProjectAndHubContextProvider = IocContainer.Instance.Resolve<ICurrentProjectAndHubContextProvider>();

                var elementsUrls = await apiClient.GetViewpointElementsUrls(new IssueApiContext(hubProjectAndHubContextProvider.SelectedHub.Id, Issue.ProjectId, Issue.Id),
                    ViewpointId.Value);

                HiddenElementsUrl = elementsUrls.HiddenElementsUrl;
                SelectedElementsUrl = elementsUrls.SelectedElementsUrl;
            }
        }

        public string SelectedElementsUrl { get; set; }

        public SelectedElementsInfo SelectedElementsInfo { get; set; }

        /// <summary>
        /// Does nothing once HiddenElementsInfo is loaded. If the returned URL is null, the info
        /// stays null and a later call asks the API again. The progress step is reported only when
        /// a progress view model with a reporter is passed.
        /// </summary>
        public async Task LoadHiddenElementsInfo(ProgressViewModel progressVm = null)
        {
            if (HasHiddenElements && HiddenElementsInfo == null)
            {
                await LoadElementsUrls();

                if (HiddenElementsUrl != null)
                {
                    progressVm?.ReportProgress?.ChangeCurrentStep(Properties.Resources.Progress_DownloadingRelatedElementsStep);

                    var data = await NetUtils.DownloadBytesAsync(HiddenElementsUrl);

                    // The downloaded bytes are compressed serialized data; they are decompressed
                    // and turned back into a HiddenElementsInfo object.
                    var dataContractSerializer = new CompressedDataContractSerializer<HiddenElementsInfo>();
                    HiddenElementsInfo = dataContractSerializer.Deserialize(data);
                }
            }
        }
        
        /// <summary>
        /// Mirrors LoadHiddenElementsInfo. LoadElementsUrls keeps no cache, so loading both hidden
        /// and selected info requests the URLs twice.
        /// </summary>
        public async Task LoadSelectedElementsInfo(ProgressViewModel progressVm = null)
        {
            if (HasSelectedElements && SelectedElementsInfo == null)
            {
                await LoadElementsUrls();

                if (SelectedElementsUrl != null)
                {
                    progressVm?.ReportProgress?.ChangeCurrentStep(Properties.Resources.Progress_DownloadingRelatedElementsStep);

                    var data = await NetUtils.DownloadBytesAsync(SelectedElementsUrl);

                    var dataContractSerializer = new CompressedDataContractSerializer<SelectedElementsInfo>();
                    SelectedElementsInfo = dataContractSerializer.Deserialize(data);
                }
            }
        }

        public HiddenElementsInfo HiddenElementsInfo { get; set; }

        public string HiddenElementsUrl { get; set; }

        #endregion Methods

        #region Properties

        private object fullImageSource;
        private object thumbnailImageSource;
        private byte[] newSnapshot;
        private bool isDefault;
        private bool isDeleted;
        private string modelName;
        private string viewName;
        private string cameraInfoPosX;
        private string cameraInfoPosY;
        private string cameraInfoPosZ;

        /// <summary>
        /// Null when built with the parameterless constructor, which creates a viewpoint with no
        /// id.
        /// </summary>
        public int? ViewpointId { get; }

        public IssueViewpoint Viewpoint { get; }

        public ViewpointPendingUpdateData PendingUpdateData { get; private set; }

        /// <summary>
        /// Becomes true the first time BeginEdit creates pending data; nothing in this class resets
        /// it.
        /// </summary>
        public bool IsDirty => PendingUpdateData != null;

        public Issue Issue { get; }

        public SourceType Source { get; set; }

        public Point3D ManualLocation { get; set; }

        public string SourceDescription => AttributeHelper.GetDescriptionAttribute(Source);

        // length restricted by jalsabex
        public string ModelName
        {
            get => modelName;
            // Keeps at most the first 255 characters, so a 300-character name is cut to 255; null
            // stays null.
            set => modelName = value?.Substring(0, Math.Min(value.Length, 255));
        }

        // length restricted by jalsabex
        public string ViewName
        {
            get => viewName;
            set => viewName = value?.Substring(0, Math.Min(value.Length, 255));
        }

        public string CameraInfoPosXDescription
        {
            // An explicitly assigned description wins. Otherwise the camera X is formatted with
            // four decimals plus " m", so 12.5 gives "12.5000 m" (group separators follow the
            // current culture). The result is null when there is no position.
            get => cameraInfoPosX ??
                   (Viewpoint?.CameraInformation?.Position?.X != null
                       ? $"{Viewpoint.CameraInformation.Position.X:N4} m"
                       : null);
            set => cameraInfoPosX = value;
        }
        public string CameraInfoPosYDescription
        {
            get => cameraInfoPosY ??
                   (Viewpoint?.CameraInformation?.Position?.Y != null
                       ? $"{Viewpoint.CameraInformation.Position.Y:N4} m"
                       : null);
            set => cameraInfoPosY = value;
        }
        public string CameraInfoPosZDescription
        {
            get => cameraInfoPosZ ??
                   (Viewpoint?.CameraInformation?.Position?.Z != null
                       ? $"{Viewpoint.CameraInformation.Position.Z:N4} m"
                       : null);
            set => cameraInfoPosZ = value;
        }

        public bool HasHiddenElements { get; }

        public bool HasSelectedElements { get; }

        /// <summary>
        /// True when new snapshot bytes exist, or when FullImageSource is set and is not an empty
        /// string. A SnapshotUrl of "" counts as no snapshot, while any non-string image object
        /// counts as one.
        /// </summary>
        public bool HasSnapshot => NewSnapshot != null || FullImageSource != null && (!(FullImageSource is string) || !string.IsNullOrEmpty(FullImageSource as string));

        public byte[] NewSnapshot
        {
            get { return newSnapshot; }
            // Assigning bytes sets IsModified to true, and assigning null sets it to false
            // regardless of other edits. HasSnapshot is also notified because it depends on this
            // value.
            set
            {
                newSnapshot = value;
                IsModified = value != null;
                OnPropertyChanged(nameof(NewSnapshot));
                OnPropertyChanged(nameof(HasSnapshot));
            }
        }

        public object FullImageSource
        {
            get { return fullImageSource; }
            set
            {
                fullImageSource = value;
                OnPropertyChanged(nameof(FullImageSource));
                // HasSnapshot is derived from this value, so bindings to it must be told to
                // refresh too.
                OnPropertyChanged(nameof(HasSnapshot));
            }
        }

        public object ThumbnailImageSource
        {
            get { return thumbnailImageSource; }
            set
            {
                thumbnailImageSource = value;
                OnPropertyChanged(nameof(ThumbnailImageSource));
            }
        }

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                if (value != isDefault)
                {
                    isDefault = value;
                    // Only switching to true marks the view model modified; switching back to
                    // false leaves IsModified as it was.
                    if (value) IsModified = true;
                    OnPropertyChanged(nameof(IsDefault));
                }
            }
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
            set
            {
                if (value != isDeleted)
                {
                    isDeleted = value;
                    // Any real change in either direction marks the view model modified.
                    IsModified = true;
                    OnPropertyChanged(nameof(IsDeleted));
                }
            }
        }

        public bool HasCameraInformation
        {
            get
            {
                var viewpointPosition = Viewpoint?.CameraInformation?.Position;

                // A position object counts only when it is not empty.
                return viewpointPosition != null && !viewpointPosition.IsEmpty;
            }
        }

        /// <summary>
        /// Gets and sets the root folder name that contains the supplementary info.
        /// </summary>
        public string SavedViewpointParentFolderName { get; set; }

        /// <summary>
        /// Gets and sets the file name in which the redlines of the viewpoint are saved.
        /// </summary>
        public string SavedViewpointRedLines { get; set; }
        #endregion Properties

        #region Constructors

        public ViewpointViewModel()
        {
            Viewpoint = new IssueViewpoint();
        }

        public ViewpointViewModel(IssueViewpoint viewpoint)
        {
            ViewpointId = viewpoint.Id;
            Viewpoint = viewpoint;
            // Values are assigned through the setters, so a default viewpoint or one carrying
            // snapshot bytes starts with IsModified set to true.
            IsDefault = viewpoint.IsDefault;
            NewSnapshot = viewpoint.Snapshot;
            FullImageSource = viewpoint.SnapshotUrl;
            ThumbnailImageSource = viewpoint.ThumbnailUrl;
            Source = viewpoint.Source;
            ModelName = viewpoint.ModelName;
            ViewName = viewpoint.ViewName;
            HasHiddenElements = viewpoint.HasHiddenElements;
            HasSelectedElements = viewpoint.HasSelectedElements;
        }

        public ViewpointViewModel(IssueViewpoint viewpoint, Issue parentIssue) : this(viewpoint)
        {
            Issue = parentIssue;
        }
        
        public ViewpointViewModel(ViewpointSummary viewpoint, IssueSummary issueSummary)
        {
            ViewpointId = viewpoint.Id;
            // The summary is converted to an IssueViewpoint, and the default and element flags are
            // read from that conversion. The image URLs come from the summary's Image, which is
            // cast to Attachment to reach Url.
            Viewpoint = viewpoint.ToWcfIssueViewpoint(issueSummary).Viewpoint;
            IsDefault = Viewpoint.IsDefault;
            NewSnapshot = Viewpoint.Snapshot;
            FullImageSource = ((Attachment)viewpoint.Image).Url;
            ThumbnailImageSource = viewpoint.Image.ThumbnailUrl;
            Source = viewpoint.Source;
            ModelName = viewpoint.ModelName;
            ViewName = viewpoint.ViewName;
            HasHiddenElements = Viewpoint.HasHiddenElements;
            HasSelectedElements = Viewpoint.HasSelectedElements;
        }

        public ViewpointViewModel(ViewpointSummary viewpointSummary, Issue parentIssue, IssueSummary issueSummary) : 
                this(viewpointSummary, issueSummary)
        {
            Issue = parentIssue;
        }


        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Writes the edited fields into the wrapped Viewpoint and returns that same instance.
        /// Image sources, element flags and PendingUpdateData are not copied back.
        /// </summary>
        public IssueViewpoint ApplyChanges()
        {
            Viewpoint.Snapshot = NewSnapshot;
            Viewpoint.IsDefault = IsDefault;
            Viewpoint.IsDeleted = IsDeleted;
            Viewpoint.Source = Source;
            Viewpoint.ModelName = ModelName;
            Viewpoint.ViewName = ViewName;
            Viewpoint.ManualLocation = ManualLocation;

            return Viewpoint;
        }

        /// <summary>
        /// Creates the pending data only once; later calls return the same object, so edits
        /// accumulate in it.
        /// </summary>
        public ViewpointPendingUpdateData BeginEdit()
        {
            if (!IsDirty)
            {
                PendingUpdateData = new ViewpointPendingUpdateData();
            }

            return PendingUpdateData;
        }

        #endregion Public Methods
    }
}
