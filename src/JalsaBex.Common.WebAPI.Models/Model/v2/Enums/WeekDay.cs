namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Day of week.
    /// </summary>
    public enum WeekDay
    {
        /// <summary>
        /// Sunday.
        /// </summary>
        Sunday = 1,

        /// <summary>
        /// Monday.
        /// </summary>
        Monday = 2,

        /// <summary>
        /// Tuesday.
        /// </summary>
        Tuesday = 3,

        /// <summary>
        /// Wednesday.
        /// </summary>
        Wednesday = 4,

        /// <summary>
        /// Thursday.
        /// </summary>
        Thursday = 5,

        /// <summary>
        /// Friday.
        /// </summary>
        Friday = 6,

        /// <summary>
        /// Saturday.
        /// </summary>
        Saturday = 7
    }
}
