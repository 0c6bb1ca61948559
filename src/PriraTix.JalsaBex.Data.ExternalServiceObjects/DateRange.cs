using System;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Both bounds are optional; the type sets no order between Start and End.
    /// </summary>
    [DataContract(Name = "DateRange", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class DateRange : IDateRange
    {
        [DataMember]
        public DateTime? Start { get; set; }

        [DataMember]
        public DateTime? End { get; set; }
    }
}
