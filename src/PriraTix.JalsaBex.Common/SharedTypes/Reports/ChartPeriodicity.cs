/*
 * Sampling periods for chart data, labelled from Resources. Explicit values rise from 0 to 3 with
 * the length of the period, Daily to Yearly, so numeric comparison follows period length and Daily
 * is the default.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Reports
{
    /// <summary>
    /// Representation of a period of time for which data is sampled.
    /// </summary>
    public enum ChartPeriodicity
    {

        [Display(Name = nameof(Resources.Daily), ResourceType = typeof(Resources))]
        Daily = 0,

        [Display(Name = nameof(Resources.Weekly), ResourceType = typeof(Resources))]
        Weekly = 1,

        [Display(Name = nameof(Resources.Monthly), ResourceType = typeof(Resources))]
        Monthly = 2,

        [Display(Name = nameof(Resources.Yearly), ResourceType = typeof(Resources))]
        Yearly = 3
    }
}
