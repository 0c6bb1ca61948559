/*
 * Days numbered from Sunday as 1 to Saturday as 7; zero names no day.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2.Enums
{
    public enum WeekDay
    {
        Sunday = 1,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }
}
