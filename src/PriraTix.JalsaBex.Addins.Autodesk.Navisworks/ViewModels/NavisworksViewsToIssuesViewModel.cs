/*
 * The Navisworks form of the views-to-issues flow. After publishing, it shows one modal summary
 * dialog that counts the results by outcome. OnIssuesPublished groups the summaries by
 * OperationResult and orders the groups by the enum's numeric value. Each group becomes a
 * localized "label: count" line.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using System;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksViewsToIssuesViewModel : ViewsToIssuesViewModel
    {
        private readonly IDialogService dialogService;

        public NavisworksViewsToIssuesViewModel(
            IJalsaBexApiClient apiClient,
            IApiContextFactory apiContextFactory,
            AddinReferenceBase addinReference,
            JalsaBexViewModel jalsaBexViewModel,
            IDialogService dialogService) : base(apiClient, apiContextFactory,
            jalsaBexViewModel, addinReference)
        {
            this.dialogService = dialogService;
        }

        protected override void OnIssuesPublished(System.Collections.Generic.List<IssueModificationSummary> publishedIssues)
        {
            // Ordering by the enum's integer value keeps the line order fixed, whatever order the
            // issues were published in. For example, results Created, Updated, Created give
            // "<created text>: 2" and "<updated text>: 1". An empty list still shows the dialog,
            // with an empty message.
            var statusGroups = publishedIssues.GroupBy(s => s.OperationResult).OrderBy(g => (int)g.Key).ToList();
            var message = string.Join(Environment.NewLine, statusGroups.Select(BuildSummaryTextForCreationOperationResult));

            dialogService.ShowModalMessage(new ShowMessageEventArgs(Resources.OperationSummary,
                Resources.ViewToIssuesButtonTitle, MessageType.Information, MessageButton.OK, 225)
            { ContentMessage = message });
        }

        private string BuildSummaryTextForCreationOperationResult(IGrouping<IssueCreationOperationResult, IssueModificationSummary> group)
        {
            // Only these four outcomes have text. Any other value throws ArgumentException, and
            // because the message is built before the dialog, no summary is shown at all.
            var resultText = group.Key switch
            {
                IssueCreationOperationResult.Created => Resources.IssueOperationResult_Created,
                IssueCreationOperationResult.Updated => Resources.IssueOperationResult_Updated,
                IssueCreationOperationResult.NothingBecauseIsArchived => Resources.IssueOperationResult_NothingBecauseIsArchived,
                IssueCreationOperationResult.NothingBecauseNotAuthorized => Resources.IssueOperationResult_NothingBecauseNotAuthorized,
                _ => throw new ArgumentException(nameof(group.Key))
            };

            return $"{resultText}: {group.Count()}";
        }
    }
}
