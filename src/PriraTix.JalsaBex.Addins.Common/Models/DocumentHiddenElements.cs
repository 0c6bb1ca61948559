/*
 * Serializable record of which elements of one document are hidden. It holds their ids, an
 * interpreter guid and a flag for hiding the whole model, which IsEntiereModelIncluded exposes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    [DataContract(Name = "DocumentModel", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentModel")]
    public class DocumentHiddenElements : IDocumentItemsCollection
    {
        [DataMember]
        public DocumentId DocumentId { get; set; }
        [DataMember]
        public List<string> ElementsId { get; set; }
        [DataMember]
        public string InterpreterGuid { get; set; }
        [DataMember]
        public bool IsModelHidden { get; set; }

        public DocumentHiddenElements(DocumentId documentId)
        {
            // ElementsId starts empty, so callers can add ids without a null check.
            ElementsId = new List<string>();
            DocumentId = documentId;
        }

        /// <summary>
        /// Chains to the first constructor, so ElementsId is initialized on this path too.
        /// </summary>
        public DocumentHiddenElements(DocumentId documentId, string interpreterGuid) : this(documentId)
        {
            InterpreterGuid = interpreterGuid;
        }

        public bool IsEntiereModelIncluded => IsModelHidden;
 }
}
