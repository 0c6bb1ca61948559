/*
 * Associates an id with a byte array of compressed hidden-element data for transport.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(
        Name = "IssueHiddenElements",
        Namespace = "http://JalsaBex.co/ExternalClientService/2016/07/IssueHiddenElements")]
    public class IssueHiddenElements : IIssueHiddenElements
    {
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// The bytes are serialized as they are; this class neither compresses nor decompresses
        /// them.
        /// </summary>
        [DataMember]
        public byte[] CompressedElements { get; set; }
    }
}
