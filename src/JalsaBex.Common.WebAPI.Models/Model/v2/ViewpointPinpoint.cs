/*
 * A named pinpoint at a position, with references to two model elements.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointPinpoint
    {
        public string Name { get; set; }

        public Point3D Position { get; set; }

        public Element Element1 { get; set; }

        public Element Element2 { get; set; }
    }
}
