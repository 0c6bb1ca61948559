/*
 * Describes a data center by id, API host and location names. ApiUrl is not stored; it is rebuilt
 * from ApiHost on every read.
 */
using PriraTix.JalsaBex.Common.SharedTypes;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class DataCenter {
        public int Id { get; set; }
        public string ApiHost { get; set; }
        public string Location { get; set; }
        public string LocalizedLocation { get; set; }
        public string ApiUrl => $"https://{ApiHost}";
    }
}
