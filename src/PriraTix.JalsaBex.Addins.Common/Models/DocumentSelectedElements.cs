/*
 * A data-contract record of the element ids selected in one document, with the interpreter and a
 * whole-model flag. Both constructors start the id list empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    [DataContract(Name = "DocumentSelectedElements", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentModel")]
    public class DocumentSelectedElements : IDocumentItemsCollection
    {
        [DataMember]
        public DocumentId DocumentId { get; set; }
        [DataMember]
        public List<string> ElementsId { get; set; }
        [DataMember]
        public string InterpreterGuid { get; set; }
        /// <summary>
        /// The member name becomes the serialized name, so renaming this property changes the data.
        /// </summary>
        [DataMember]
        public bool IsEntiereModelIncluded { get; set; }

        public DocumentSelectedElements(DocumentId documentId)
        {
            // DataContractSerializer skips constructors, so a deserialized object that lacks
            // ElementsId in its data has it null.
            ElementsId = new List<string>();
            DocumentId = documentId;
        }

        public DocumentSelectedElements(DocumentId documentId, string interpreterGuid) : this(documentId)
        {
            InterpreterGuid = interpreterGuid;
        }
    }
}
