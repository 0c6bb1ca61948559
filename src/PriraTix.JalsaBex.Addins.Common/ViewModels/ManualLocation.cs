/*
 * Pairs an issue view model with one of its viewpoints and looks up the clash pinpoint tied to
 * that viewpoint. It is built either from an existing IssueViewpoint or from viewpoint and issue
 * summaries, which are mapped field by field into a new IssueViewpoint. HasPosition reports
 * whether the matching clash has a non-empty position.
 */
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ManualLocation
    {
        #region Constructors

        public ManualLocation(IssueViewModel issueViewModel, IssueViewpoint viewpoint)
        {
            IssueViewModel = issueViewModel;
            Viewpoint = viewpoint;
        }

        /// <summary>
        /// IsDefault is true only when the issue summary's default viewpoint id equals this
        /// viewpoint's id. A missing image leaves both URLs null. A missing view state summary
        /// makes both element flags false, and a missing pinpoint leaves ManualLocation null.
        /// </summary>
        public ManualLocation(IssueViewModel issueViewModel, ViewpointSummary viewpointSummary, IssueSummary issueSummary)
        {
            IssueViewModel = issueViewModel;
            Viewpoint = new IssueViewpoint
            {
                Id = viewpointSummary.Id,
                IssueId = viewpointSummary.IssueId,
                Source = viewpointSummary.Source,
                ViewUniqueId = viewpointSummary.ViewUniqueId,
                ViewType = viewpointSummary.ViewType.CastEnum<ViewType>(),
                SnapshotUrl = viewpointSummary.Image?.Url,
                ThumbnailUrl = viewpointSummary.Image?.ThumbnailUrl,
                CameraInformation = viewpointSummary.ToWcfCamera(),
                ViewState = viewpointSummary.ViewStateSummary.ToWcfIssueViewState(),
                IsDefault = issueSummary.DefaultViewpointId == viewpointSummary.Id,
                ModelName = viewpointSummary.ModelName,
                ViewName = viewpointSummary.ViewName,
                WasCreatedFromSheetInstance = viewpointSummary.WasCreatedFromSheetInstance,
                HasHiddenElements = viewpointSummary.ViewStateSummary?.HasHiddenElements ?? false,
                HasSelectedElements = viewpointSummary.ViewStateSummary?.HasSelectedElements ?? false,
                ManualLocation = viewpointSummary.Pinpoint?.Position.ToWcfPoint3D()
            };
        }

        #endregion

        #region Properties

        public IssueViewModel IssueViewModel { get; }
        public IssueViewpoint Viewpoint { get; }
        /// <summary>
        /// Recomputed on every read. It builds all clashes of the issue, then takes the first whose
        /// IssueViewpointId equals this viewpoint's Id. It returns null when none matches.
        /// </summary>
        public Clash AvailableClash => IssueViewModel.GetAllAvailableClashes().FirstOrDefault(c => c.IssueViewpointId == Viewpoint.Id);

        public bool HasPosition
        {
            get
            {
                var point = AvailableClash?.Position;
                // False when there is no matching clash, or when the clash position is null or
                // empty.
                return point != null && !point.IsEmpty;
            }
        }

        #endregion
    }
}
