/*
 * Identifies a document by file name, by guid or by both, and serializes both fields through
 * DataContract. Equality prefers a guid match and, in GuidOrFilename mode, falls back to comparing
 * file names. The object Equals override always uses that mode.
 */
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    [DataContract(Name = "DocumentId", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentId")]
    public class DocumentId
    {
        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public string Guid { get; set; }

        /// <summary>
        /// An empty guid counts as absent, the same as null.
        /// </summary>
        public bool HasGuid => !string.IsNullOrEmpty(Guid);

        public DocumentId(string filename, string guid)
        {
            Guid = guid;
            Filename = filename;
        }

        public static DocumentId CreateFromGuid(string guid)
        {
            return new DocumentId(filename: null, guid: guid);
        }

        public static DocumentId CreateFromFilename(string filename)
        {
            return new DocumentId(filename: filename, guid: null);
        }

        public override string ToString()
        {
            // Example: a document named plan with no guid prints as plan  Guid = <Empty>.
            var guid = HasGuid ? Guid : "<Empty>";
            return Filename + "  Guid = " + guid;
        }

        public bool Equals(DocumentId other, DocumentIdCompareMode compareMode)
        {
            if (other == null)
            {
                return false;
            }

            // Only a non-empty guid on both sides can match here. For example, ("plan","g1")
            // against ("plan","g2") returns true in GuidOrFilename mode and false in any other
            // mode. Two ids with no guid and null file names are equal in GuidOrFilename mode.
            if (HasGuid && other.HasGuid && Guid == other.Guid)
            {
                return true;
            }

            // When comparing guids fails, try comparing filenames.
            // This function would return false positifs if 2 unique documents have the exact same name.
            return compareMode == DocumentIdCompareMode.GuidOrFilename && other.Filename == Filename;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DocumentId other))
            {
                return false;
            }

            return Equals(other, DocumentIdCompareMode.GuidOrFilename);
        }

        /// <summary>
        /// A constant hash keeps ids that are equal by guid alone or by file name alone in the same
        /// bucket, which no single field could do. Hashed sets and dictionaries then compare every
        /// entry with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
