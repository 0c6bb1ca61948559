/*
 * Two billing periods with labels from Resources; Monthly is 0 and so the default value, and
 * Yearly is 1.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Subscriptions
{
    /// <summary>
    /// Subscription type.
    /// </summary>
    public enum SubscriptionType
    {
        [Display(Name = nameof(Resources.SubscriptionType_Monthly), ResourceType = typeof(Resources))]
        Monthly = 0,

        [Display(Name = nameof(Resources.SubscriptionType_Yearly), ResourceType = typeof(Resources))]
        Yearly = 1
    }
}
