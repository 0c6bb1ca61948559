/*
 * Bundles a hub's subscription details, its projects with their users, and each user's detail and
 * preference record into one response object.
 */
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3.Project;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class HubContext {
        public HubDetailWithSubscription HubDetails { get; set; }
        public List<ProjectWithUsers> Projects { get; set; }
        public List<UserDetailWithPreferences> UserPreferences { get; set; }
    }
}
