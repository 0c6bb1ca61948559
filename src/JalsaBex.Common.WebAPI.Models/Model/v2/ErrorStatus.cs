namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Error status to be displayed in the UI
    /// </summary>
    public enum ErrorStatus
    {
        /// <summary>
        /// Unspecified UI status
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Render UI as user profile not created
        /// </summary>
        USER_PROFILE_NOT_CREATED = 1,

        /// <summary>
        /// Render UI as expired subscription
        /// </summary>
        EXPIRED_SUBSCRIPTION = 2,

        /// <summary>
        /// Same value as USER_PROFILE_NOT_CREATED (1). Which name ToString returns for 1 is not
        /// fixed.
        /// </summary>
        ProfileNotCreated = USER_PROFILE_NOT_CREATED,

        /// <summary>
        /// Same value as EXPIRED_SUBSCRIPTION (2).
        /// </summary>
        SubscriptionIsNotActive = EXPIRED_SUBSCRIPTION
    }
}
