using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Input of a new publish task. Only the trigger that matches <see cref="Frequency"/> is set.
    /// </summary>
    public class CreateIfcPublishTask
    {
        /// <summary>
        /// The Navisworks and Revit subclasses set this in their constructors; this class leaves it
        /// at the enum default.
        /// </summary>
        public TaskType TaskType { get; set; }

        public string Name { get; set; }

        public string GeneralConfig { get; set; }

        public string IfcConfig { get; set; }

        public FrequencyType Frequency { get; set; }

        public OneTimeTrigger OneTimeTrigger { get; set; }

        public DailyTrigger DailyTrigger { get; set; }

        public WeeklyTrigger WeeklyTrigger { get; set; }

        /// <summary>
        /// A monthly frequency has two trigger kinds, by days or on.
        /// </summary>
        public MonthlyDaysTrigger MonthlyDaysTrigger { get; set; }

        public MonthlyOnTrigger MonthlyOnTrigger { get; set; }
    }
}
