/*
 * Request body for creating several hub accounts at once from an email prefix, a domain and a
 * count.
 */
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class AddBatchHubUsersPost {
        public string EmailPrefix { get; set; }
        public string EmailDomain { get; set; }
        public int NumberOfAccountsToCreate { get; set; }
    }
}
