/*
 * Turns a publish task into a Revit scheduler job. The task's SheetConfig JSON is deserialized
 * into a list of 2D sheet summaries, and that list is attached to a job built by the generic
 * ToSchedulerJob overload.
 */
using System;
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3.Project;
using Newtonsoft.Json;
using Project2DSheetSummary = JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetSummary;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    public static class MappingExtensions
    {
        /// <summary>
        /// Converts and returns given instance of <see cref="PublishAutomatedTask"/> into <see cref="RevitSchedulerJob"/>.
        /// </summary>
        public static RevitSchedulerJob? ToSchedulerJob(this PublishAutomatedTask? task)
        {
            // A null task, PublishTask or SheetConfig yields null instead of a job.
            if (task?.PublishTask?.SheetConfig is null)
            {
                return null;
            }

            // JSON that deserializes to null raises NotSupportedException; malformed JSON makes
            // Json.NET throw its own exception.
            List<Project2DSheetSummary> models = JsonConvert.DeserializeObject<List<Project2DSheetSummary>>(task
                .PublishTask
                ?.SheetConfig) ?? throw new NotSupportedException("Problem with task configurations deserialization.");
            // Calls the generic overload, told apart from this method by its type argument.
            var schedulerJob = task.ToSchedulerJob<RevitSchedulerJob>();
            schedulerJob.ModelSheets = models;
            return schedulerJob;
        }
    }
}
