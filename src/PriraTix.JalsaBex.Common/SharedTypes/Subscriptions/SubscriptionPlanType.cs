namespace PriraTix.JalsaBex.Common.SharedTypes.Subscriptions
{
    /// <summary>
    /// Subscription plan type.
    /// </summary>
    public enum SubscriptionPlanType
    {
        /// <summary>
        /// Numbering starts at 1, so an unassigned value (0) matches no plan type.
        /// </summary>
        Standard = 1,
        Premium = 2
    }
}
