/*
 * Turns a scheduled Revit publish job into the API request that creates it. The general config
 * (schema version, source models, executable path, Revit document path and its file name, hub and
 * project) and the sheet list are serialized to JSON strings. The IFC configuration is passed
 * through unchanged. At most one trigger is set, the one matching the job's frequency; all the
 * others stay null.
 */
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;
using Project2DSheetSummary = JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetSummary;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;

public class RevitSchedulerJob : IfcSchedulerJobBase
{
    /// <summary>
    /// The sheets to publish as PDF, each with the file sets to associate it to.
    /// </summary>
    public List<Project2DSheetSummary> ModelSheets { get; set; } = new List<Project2DSheetSummary>();

    /// <summary>
    /// The file name is cut from the document path, so "C:\a\b.rvt" gives "b.rvt".
    /// </summary>
    protected override string ToGeneralConfigSerialized()
    {
        var generalConfigWithRevitPath = new ScheduleJobGeneralConfig
        {
            SchemaVersion = 2,
            SourceModels = SourceModels,
            ActionApplicationAbsoluteExePath = ActionApplicationAbsoluteExePath,
            RevitDocumentFilePath = DocumentFilePath,
            ModelFileName = Path.GetFileName(DocumentFilePath),
            HubId = HubId,
            ProjectId = ProjectId
        };

        return JsonConvert.SerializeObject(generalConfigWithRevitPath);
    }

    public override CreateIfcPublishTask ToApiCreateAutomatedTask()
    {
        // Converted in place before the request is built, so the one-time trigger's start below is
        // in UTC and the job keeps the converted values.
        BeginTime = BeginTime.ToUniversalTime();
        EndTime = EndTime.ToUniversalTime();

        // A monthly job gets the day-of-week trigger when IsAMonthlyDayOfWeekSchedule is true, and
        // the days-of-month trigger otherwise.
        return new CreateRevitPublishTask
        {
            Name = Name,
            GeneralConfig = ToGeneralConfigSerialized(),
            IfcConfig = IfcExportConfigurationJson,
            SheetConfig = JsonConvert.SerializeObject(ModelSheets),
            Frequency = EnumHelper<FrequencyType>.Parse(Frequency.ToString()),
            OneTimeTrigger = Frequency != FrequencyType.OneTime ? null : new OneTimeTrigger { StartDateTime = BeginTime },
            DailyTrigger = Frequency != FrequencyType.Daily ? null : CreateDailyTrigger(),
            WeeklyTrigger = Frequency != FrequencyType.Weekly ? null : CreateWeeklyTrigger(),
            MonthlyDaysTrigger = Frequency != FrequencyType.Monthly || ScheduleMonthlyTrigger.IsAMonthlyDayOfWeekSchedule ? null : CreateMonthlyDaysTrigger(),
            MonthlyOnTrigger = Frequency != FrequencyType.Monthly || !ScheduleMonthlyTrigger.IsAMonthlyDayOfWeekSchedule ? null : CreateMonthlyOnTrigger()
        };
    }
}
