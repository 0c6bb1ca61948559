/*
 * Carries the identifiers of one model element. Pinpoints and the hidden and selected lists of a
 * view state hold it.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class Element
    {
        public string IfcGuid { get; set; }

        public string OriginatingSystem { get; set; }

        public string AuthoringToolId { get; set; }

        public string Filename { get; set; }

        public string DocumentGuid { get; set; }
    }
}
