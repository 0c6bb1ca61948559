/*
 * Describes a product's current version, its minimum compatible version, an id, a message and a
 * URL for a version-check response.
 */
using System;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(
        Name = "ProductVersionInformation",
        Namespace = "http://JalsaBex.co/JalsaBexProductVersionService/2015/11/ProductVersionInformation")]
    public class ProductVersionInformation : IProductVersionInformation
    {
        /// <summary>
        /// Nothing here compares CurrentVersion with MinimumCompatibleVersion or checks their
        /// order; callers must do that.
        /// </summary>
        [DataMember]
        public Version CurrentVersion { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public Version MinimumCompatibleVersion { get; set; }

        [DataMember]
        public string ProductId { get; set; }

        [DataMember]
        public string Url { get; set; }
    }
}
