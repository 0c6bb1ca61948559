/*
 * Serializable tree of documents. Each node holds its DocumentId, a hidden flag and its child
 * documents, and Children starts as an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    [DataContract(Name = "DocumentModel", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentModel")]
    public class DocumentModel
    {
        [DataMember]
        public DocumentId DocumentId { get; set; }
        [DataMember]
        public bool IsHidden { get; set; }
        [DataMember]
        public List <DocumentModel> Children { get; set; }

        public DocumentModel(DocumentId id, bool isHidden)
        {
            Children = new List <DocumentModel>();
            DocumentId = id;
            IsHidden = isHidden;
        }
    }
}
