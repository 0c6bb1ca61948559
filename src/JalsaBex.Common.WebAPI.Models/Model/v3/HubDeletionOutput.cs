/*
 * Response to a hub deletion, holding only the URL to send the client to.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class HubDeletionOutput {
        public string RedirectUrl { get; set; }
    }
}
