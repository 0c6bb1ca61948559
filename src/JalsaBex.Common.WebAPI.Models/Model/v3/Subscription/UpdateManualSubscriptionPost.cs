/*
 * Carries a price id, an optional end date and an optional project limit for a manual subscription
 * update.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Subscription
{
    public class UpdateManualSubscriptionPost
    {
        public int PriceId { get; set; }
        public DateTime? EndDate { get; set; }
        public int? ProjectLimit { get; set; }
    }
}
