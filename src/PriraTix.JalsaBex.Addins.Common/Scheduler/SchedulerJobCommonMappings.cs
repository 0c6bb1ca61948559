/*
 * Turns a server automated task into a scheduler job of type T. It deserializes the task's general
 * config JSON and copies fields from both the task and the config. For configs below schema
 * version 2, it replaces SourceModels with one entry built from the legacy flat fields and flags
 * the job as migrated, which later makes the publisher send the updated configuration back.
 */
using System;
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;


namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public static class SchedulerJobCommonMappings
    {
        public static T ToSchedulerJob<T>(this PublishAutomatedTask task) where T : IfcSchedulerJobBase, new()
        {
            if (task == null)
            {
                // A null task gives null for the reference type T rather than throwing.
                return default(T);
            }
            // JSON that deserializes to null is rejected with NotSupportedException.
            var generalConfig = JsonConvert.DeserializeObject<ScheduleJobGeneralConfig>(task.PublishTask?.GeneralConfig);
            if (generalConfig == null)
            {
                throw new NotSupportedException("Problem with task configuration deserialization.");
            }

            var schedulerJob = new T
            {
                TaskId = task.Id,
                Name = task.Name,
                SourceModels = generalConfig.SourceModels,
                IsDeleted = task.IsDeleted,
                HubKey = task.HubKey,
                HubId = generalConfig.HubId,
                ProjectId = task.ProjectId,
                IfcExportConfigurationJson = task.PublishTask?.IfcConfig,
                ActionApplicationAbsoluteExePath = generalConfig.ActionApplicationAbsoluteExePath,
                DocumentFilePath = generalConfig.RevitDocumentFilePath
            };
            // Migration overwrites the SourceModels copied just above with the single legacy
            // entry.
            if (generalConfig.SchemaVersion < 2) {
                MigrateJobFromGeneralConfig(schedulerJob, generalConfig);
            }
            
            return schedulerJob;
        }

        private static void MigrateJobFromGeneralConfig(IfcSchedulerJobBase job, ScheduleJobGeneralConfig generalConfig)
        {
            job.SourceModels = new List<SchedulingModelPublishConfiguration>
                {
                    CreateModelPublishConfigurationFromLegacyJob(generalConfig)
                };
            job.WasSchemaMigrated = true;
        }

        private static SchedulingModelPublishConfiguration CreateModelPublishConfigurationFromLegacyJob(ScheduleJobGeneralConfig config)
        {
            // Ids of zero or below become null; FolderId 0 gives no folder, while 15 stays 15.
            // Null LabelIds become an empty list.
            return new SchedulingModelPublishConfiguration
            {
                AddAsRevision = config.AddToRevision,
                NewModelFolderId = config.FolderId > 0 ? config.FolderId : (int?) null,
                TargetModelName = config.ModelFileName,
                Parent3DModelId = config.Project3DModelId > 0 ? config.Project3DModelId : (int?) null,
                NewModelDisciplineIds = config.LabelIds ?? new List<int>(),
                SourceModelPath = null, // Deprecated, doesn't exist in legacy job
                ViewUniqueId = config.ViewUniqueId,
                ViewId = config.ViewId
            };
        }
    }
}
