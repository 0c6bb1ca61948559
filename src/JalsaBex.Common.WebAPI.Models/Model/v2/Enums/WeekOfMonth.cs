namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// The week occurence of a given days in month.
    /// </summary>
    public enum WeekOfMonth
    {
        /// <summary>
        /// First.
        /// </summary>
        First = 1,

        /// <summary>
        /// Second.
        /// </summary>
        Second = 2,

        /// <summary>
        /// Third.
        /// </summary>
        Third = 3,

        /// <summary>
        /// Fourth.
        /// </summary>
        Fourth = 4,

        /// <summary>
        /// Last.
        /// </summary>
        Last = 5
    }
}
