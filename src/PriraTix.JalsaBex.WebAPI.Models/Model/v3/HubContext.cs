/*
 * Bundles a hub's subscription details with its projects, their users and the per-user preference
 * details.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubContext
    {
        public HubDetailWithSubscription HubDetails { get; set; }
        public List<ProjectWithUsers> Projects { get; set; }
        public List<UserDetailWithPreferences> UserPreferences { get; set; }
    }
}
