/*
 * Serializable node tree. The abstract DocumentNode carries the child list, DocumentNodeContainer
 * is a named grouping node, and DocumentNodeModel points at a document and its interpreter guid.
 * The KnownType attributes let the serializer accept the listed subclasses wherever a DocumentNode
 * is declared, including inside Children.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    [KnownType(typeof(DocumentNodeUnique))]
    [KnownType(typeof(DocumentNodeContainer))]
    [KnownType(typeof(DocumentNodeModel))]
    [DataContract(Name = "DocumentNode", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentNode")]
    public abstract class DocumentNode
    {
        [DataMember]
        public List<DocumentNode> Children { get; set; }
        
        protected DocumentNode()
        {
            // Runs only when code builds a node. DataContractSerializer creates objects without
            // calling constructors, so after deserialization Children comes only from the data.
            Children = new List<DocumentNode>();
        }
    }

    [DebuggerDisplay("DocumentNodeContainer: Name={Name}")]
    [DataContract(Name = "DocumentNodeContainer", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentNodeContainer")]
    public class DocumentNodeContainer : DocumentNode
    {
        [DataMember]
        public string Name { get; set; }

        public DocumentNodeContainer()
        {
        }
        
        public DocumentNodeContainer(string name)
        {
            Name = name;
        }
        
        public DocumentNodeContainer(string name, params DocumentNode[] children) : this(name)
        {
            // For new DocumentNodeContainer("Floors", a, b), Children becomes [a, b]. With no
            // extra arguments, params passes an empty array and nothing is added.
            Children.AddRange(children);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DocumentNodeContainer other))
            {
                return false;
            }

            // Equality looks only at Name and ignores children, so two containers named null are
            // also equal. GetHashCode uses the same field.
            return Name == other.Name;
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }
    }

    [DataContract(Name = "DocumentNodeModel", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentRootNode")]
    public class DocumentNodeModel : DocumentNode
    {
        [DataMember]
        public DocumentId DocumentId { get; set; }

        [DataMember]
        public string InterpreterGuid { get; set; }


        public DocumentNodeModel()
        {
        }
        
        public DocumentNodeModel(DocumentId documentId)
        {
            DocumentId = documentId;
        }

        public DocumentNodeModel(DocumentId documentId, string interpreterGuid) : this(documentId)
        {
            InterpreterGuid = interpreterGuid;
        }
    }
}
