/*
 * Publishes a batch of issue creations or updates to the API one at a time, in order, and reports
 * progress as it goes. PublishIssues walks the sequence for up to nbIssues items and hands each
 * one to PublishIssue, which picks the create or update call by the item's runtime type. Every
 * issue in one batch carries the same operation id, and the collected summaries come back in
 * publish order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Data.Exceptions;

using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public class IssuePublisher
{
    private readonly IJalsaBexApiClient client;
    private readonly IApiContextFactory apiContextFactory;

    public IssuePublisher(IJalsaBexApiClient client, IApiContextFactory apiContextFactory)
    {
        this.client = client;
        this.apiContextFactory = apiContextFactory;
    }

    public async Task<List<IssueModificationSummary>> PublishIssues<T>(IEnumerable<T> issuesToPublish, int nbIssues,
        IProgress<ReportProgress> reportProgress, CancellationToken publishCancelToken, string progressTitle)
    {
        var results = new List<IssueModificationSummary>();
        // One ReportProgress instance is changed and reported again and again, so every report
        // hands the same object to the progress handler.
        var progressClass = new ReportProgress();
        var operationId = Guid.NewGuid().ToString();
        using var enumerator = issuesToPublish.GetEnumerator();
        for (var index = 0; index < nbIssues; index += 1)
        {
            if (publishCancelToken.IsCancellationRequested) { break; }

            // This is the percentage after this item, rounded to even: 8 issues at index 0 give
            // 12.5, which rounds to 12, and 3 issues give 33, 67 and 100. It is only stored after
            // the publish returns.
            var progress = (int)Math.Round((double)(index + 1) / nbIssues * 100);
            progressClass.Title = string.Format(progressTitle, index + 1, nbIssues);
            progressClass.CurrentStep = Resources.Progress_PreparingStep;
            reportProgress.Report(progressClass);

            // If nbIssues is larger than the sequence, the loop ends early instead of failing;
            // zero or less publishes nothing.
            if (!enumerator.MoveNext()) { break; }
            var issueToPublish = enumerator.Current;
            if (publishCancelToken.IsCancellationRequested) { break; }
            
            progressClass.CurrentStep = Resources.Progress_CreateIssue_PublishStep;
            reportProgress.Report(progressClass);
            var response = await PublishIssue(issueToPublish, operationId);

            results.Add(response);

            progressClass.ProgressPercentage = progress;
            reportProgress.Report(progressClass);
        }

        return results;
    }

    private async Task<IssueModificationSummary> PublishIssue<T>(T issueToPublish, string operationId)
    {
        IssueModificationSummary result;
        var projectApiContext = apiContextFactory.CreateProjectApiContext();

        // Publish according to type.
        if (issueToPublish is IssueCreationDto issueToCreate)
        {
            result = await client.CreateIssue(projectApiContext, issueToCreate, operationId);
        }
        else if (issueToPublish is IssueUpdateDto issueToUpdate)
        {
            result = await client.UpdateIssue(projectApiContext, issueToUpdate, operationId);
        }
        else
        {
            throw new IssuePublisherInvalidType("Invalid issue type, this should never happen...");
        }

        return result;
    }
}
