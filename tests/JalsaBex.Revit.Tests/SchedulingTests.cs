/*
 * Converts between the Web API's automated publish task and RevitSchedulerJob. ToSchedulerJob
 * reads the sheets from the SheetConfig JSON and the hub and document path from the GeneralConfig
 * JSON, and returns null when there is no sheet configuration. ToApiCreateAutomatedTask writes the
 * sheets back into SheetConfig. Task builds the same task around any given sheet configuration.
 */
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;
using PriraTix.JalsaBex.Addins.Autodesk.Revit;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using Xunit;
using Project2DSheetSummary = JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetSummary;

namespace JalsaBex.Revit.Tests;

public class SchedulingTests
{
    /// <summary>
    /// GeneralConfig and SheetConfig are JSON strings inside the task, so the test serializes its
    /// objects before building it; IfcConfig is an empty JSON object.
    /// </summary>
    private static PublishAutomatedTask Task(string sheetConfig) => new()
    {
        Id = 7,
        Name = "Nightly",
        ProjectId = 3,
        PublishTask = new PublishTaskDetail
        {
            GeneralConfig = JsonConvert.SerializeObject(new ScheduleJobGeneralConfig { SchemaVersion = 2, HubId = 5, RevitDocumentFilePath = @"C:\models\tower.rvt" }),
            IfcConfig = "{}",
            SheetConfig = sheetConfig
        }
    };

    [Fact]
    public void ToSchedulerJob_ReadsTheSheetsAndTheCommonConfiguration()
    {
        var sheets = new List<Project2DSheetSummary> { new() { Name = "A101", UniqueId = "sheet-1", FileSets = new List<int> { 4 } } };

        var job = Task(JsonConvert.SerializeObject(sheets)).ToSchedulerJob();

        // Assert.Single also fails if the job holds more than the one sheet sent.
        Assert.Equal("sheet-1", Assert.Single(job.ModelSheets).UniqueId);
        Assert.Equal(new[] { 4 }, job.ModelSheets[0].FileSets);
        Assert.Equal(@"C:\models\tower.rvt", job.DocumentFilePath);
        Assert.Equal(5, job.HubId);
    }

    [Fact]
    public void ToSchedulerJob_IsNullWithoutSheetConfiguration()
    {
        // A null SheetConfig gives no job at all, not a job without sheets.
        Assert.Null(Task(null).ToSchedulerJob());
    }

    [Fact]
    public void ToApiCreateAutomatedTask_SendsTheSheetsBack()
    {
        var job = new RevitSchedulerJob { Name = "Nightly", DocumentFilePath = @"C:\models\tower.rvt", ModelSheets = { new Project2DSheetSummary { UniqueId = "sheet-1" } } };

        // The cast fails unless the job produces a Revit publish task.
        var task = (CreateRevitPublishTask)job.ToApiCreateAutomatedTask();

        Assert.Equal("sheet-1", JsonConvert.DeserializeObject<List<Project2DSheetSummary>>(task.SheetConfig)[0].UniqueId);
        // Only the file name is checked because in the GeneralConfig JSON each backslash of the
        // path is escaped, so the path "C:\models\tower.rvt" does not appear literally.
        Assert.Contains("tower.rvt", task.GeneralConfig);
    }
}
