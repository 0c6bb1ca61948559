/*
 * Marks which of eleven issue attributes must be filled in, using one bool flag per attribute. All
 * flags default to false, so a newly constructed or empty instance makes nothing mandatory.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueMandatoryAttributes", Namespace = "http://JalsaBex.co/ExternalClientService/2017/09/IssueMandatoryAttributes")]
    public class IssueMandatoryAttributes : IIssueMandatoryAttributes
    {
        /// <summary>
        /// The flags are independent of each other, and no combination is checked or enforced here.
        /// </summary>
        [DataMember] public bool Zone { get; set; }
        [DataMember] public bool Phase { get; set; }
        [DataMember] public bool AssignedTo { get; set; }
        [DataMember] public bool Priority { get; set; }
        [DataMember] public bool Label { get; set; }
        [DataMember] public bool Team { get; set; }
        [DataMember] public bool IssueGroup { get; set; }
        [DataMember] public bool DueDate { get; set; }
        [DataMember] public bool Notify { get; set; }
        [DataMember] public bool Status { get; set; }
        [DataMember] public bool Type { get; set; }
    }
}
