/*
 * Converts a Navisworks scheduled publish job into the API request that creates it. The general
 * configuration is serialized to JSON with schema version 2, the document path and file name, and
 * the hub and project ids. The request receives that JSON, the IFC export configuration and at
 * most one trigger, chosen by the job's frequency.
 */
using System.IO;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Scheduling;

public class NavisworksSchedulerJob : IfcSchedulerJobBase
{
    protected override string ToGeneralConfigSerialized()
    {
        // DocumentFilePath supplies both the full path and, through Path.GetFileName, the bare
        // model file name.
        var generalConfigWithRevitPath = new ScheduleJobGeneralConfig
        {
            SchemaVersion = 2,
            SourceModels = SourceModels,
            ActionApplicationAbsoluteExePath  = ActionApplicationAbsoluteExePath,
            RevitDocumentFilePath = DocumentFilePath,
            ModelFileName = Path.GetFileName(DocumentFilePath),
            HubId = HubId,
            ProjectId = ProjectId
        };

        return JsonConvert.SerializeObject(generalConfigWithRevitPath);
    }

    public override CreateIfcPublishTask ToApiCreateAutomatedTask()
    {
        // The job's own times are overwritten with UTC values here, before the trigger builders
        // and the one-time trigger read them.
        BeginTime = BeginTime.ToUniversalTime();
        EndTime = EndTime.ToUniversalTime();

        // Frequency is mapped to the API enum by member name; for Monthly,
        // IsAMonthlyDayOfWeekSchedule picks the on-trigger over the days trigger, and every
        // trigger not chosen stays null.
        var scheduledTask = new CreateNavisworksPublishTask
        {
            Name = Name,
            GeneralConfig = ToGeneralConfigSerialized(),
            IfcConfig = IfcExportConfigurationJson,
            Frequency = EnumHelper<FrequencyType>.Parse(Frequency.ToString()),

            OneTimeTrigger = Frequency != FrequencyType.OneTime
                ? null
                : new OneTimeTrigger
                {
                    StartDateTime = BeginTime,
                },

            DailyTrigger = Frequency != FrequencyType.Daily
                ? null
                : CreateDailyTrigger(),

            WeeklyTrigger = Frequency != FrequencyType.Weekly
                ? null
                : CreateWeeklyTrigger(),

            MonthlyDaysTrigger = Frequency != FrequencyType.Monthly || ScheduleMonthlyTrigger.IsAMonthlyDayOfWeekSchedule
                ? null
                : CreateMonthlyDaysTrigger(),

            MonthlyOnTrigger = Frequency != FrequencyType.Monthly || !ScheduleMonthlyTrigger.IsAMonthlyDayOfWeekSchedule
                ? null
                : CreateMonthlyOnTrigger()
        };

        return scheduledTask;
    }
}
