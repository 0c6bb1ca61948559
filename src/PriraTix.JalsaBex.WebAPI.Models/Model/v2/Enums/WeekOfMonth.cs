/*
 * Week positions numbered 1 to 5, with Last as 5; zero names none.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2.Enums
{
    public enum WeekOfMonth
    {
        First = 1,
        Second,
        Third,
        Fourth,
        Last
    }
}
