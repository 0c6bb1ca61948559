/*
 * Wraps a query in an OData-style envelope whose items appear under the JSON key value.
 */
using System.Linq;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Shared
{
    public class ODataResponse<T>
    {
        /// <summary>
        /// The query is stored unevaluated and runs only when serialization enumerates it, so
        /// failures in the query surface at that point.
        /// </summary>
        [JsonProperty("value")] public IQueryable<T> Value { get; }

        public ODataResponse(IQueryable<T> items)
        {
            Value = items;
        }
    }
}
