/*
 * Carries the state shared across one clash-to-issue run: a progress reporter, a cancellation
 * token fixed at construction, lookups of COM and .NET clash results keyed by a GUID string, the
 * statuses chosen for export and a COM anonymous view. The derived context adds report properties
 * keyed the same way.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash
{
    internal class ClashToIssueContext
    {
        public IProgress<ReportProgress> ReportProgress { get; set; }
        /// <summary>
        /// Get-only, so the token stays the one passed to the constructor.
        /// </summary>
        public CancellationToken CancellationToken { get; }
        public Dictionary<string, ComTestResult> ClashResultsComByGuid { get; set; }
        public Dictionary<string, ClashResultModel> ClashResultsDotNetByGuid { get; set; }
        public HashSet<ClashResultStatus> SelectedStatuses { get; set; }
        public InwOpAnonView AnonView { get; set; }

        public ClashToIssueContext(IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken)
        {
            ReportProgress = reportProgress;
            CancellationToken = cancellationToken;
        }
    }

    internal class ClashToIssueWithReportContext : ClashToIssueContext
    {
        public Dictionary<string, ClashResultReportProperty> ClashResultsReportByGuid { get; set; }
        public ClashToIssueWithReportContext(IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken) : base(reportProgress, cancellationToken) { }
    }
}
