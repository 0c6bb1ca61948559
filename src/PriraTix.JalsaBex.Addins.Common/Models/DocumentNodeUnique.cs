using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    /// <summary>
    /// A leaf of a document tree: one element, by its unique id.
    /// </summary>
    [DataContract(Name = "DocumentNodeUnique", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentNodeUnique")]
    public class DocumentNodeUnique : DocumentNode
    {
        [DataMember]
        public string UniqueId { get; set; }

        /// <summary>
        /// Leaves UniqueId null.
        /// </summary>
        public DocumentNodeUnique()
        {
        }

        public DocumentNodeUnique(string uniqueId)
        {
            UniqueId = uniqueId;
        }
    }
}
