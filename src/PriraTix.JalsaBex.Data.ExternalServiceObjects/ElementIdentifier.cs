using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Type takes ElementIdentifierType, where RevitElementId equals Revit and Other equals
    /// Navisworks.
    /// </summary>
    [DataContract(Name = "ElementIdentifier", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ElementIdentifier : IElementIdentifier
    {
        [DataMember]
        public string UniqueId { get; set; }

        [DataMember]
        public ElementIdentifierType Type { get; set; }
    }
}
