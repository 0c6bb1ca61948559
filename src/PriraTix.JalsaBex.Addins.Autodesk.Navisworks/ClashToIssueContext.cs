/*
 * Holds the shared state for one clash-to-issue run: a progress reporter and cancellation token
 * fixed at construction, plus settable string-keyed lookups of COM results, result models and
 * report properties, a status filter set and a COM view.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Models;
using Autodesk.Navisworks.Api.Clash;
using ComApi = Autodesk.Navisworks.Api.Interop.ComApi;
using System.Collections.Generic;
using System.Threading;
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
  class ClashToIssueContext
  {
    public IProgress<ReportProgress> ReportProgress { get; }
    public CancellationToken CancellationToken { get; }
    public Dictionary<string, ComTestResult> ClashResultsComByGuid { get; set; }
    public Dictionary<string, ClashResultModel> ClashResultsDotNetyByGuid { get; set; }
    public Dictionary<string, ClashResultReportProperty> ClashResultsReportByGuid { get; set; }
    public HashSet<ClashResultStatus> SelectedStatuses { get; set; }
    public ComApi.InwOpAnonView AnonView { get; set; }

    /// <summary>
    /// Only the progress reporter and token are set here; the lookups, status set and view stay
    /// null until something assigns them.
    /// </summary>
    public ClashToIssueContext(IProgress<ReportProgress> reportProgress, CancellationToken cancellationToken)
    {
      ReportProgress = reportProgress;
      CancellationToken = cancellationToken;
    }
  }
}
