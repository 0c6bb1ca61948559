/*
 * Geometry helpers that convert Revit XYZ and BoundingBoxXYZ values to and from the g3 library's
 * Vector3d and AxisAlignedBox3d. Plane helpers give signed distance and projection, and Scale
 * sends a box through g3 to resize it.
 */
using Autodesk.Revit.DB;
using g3;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
    public static class CoordinateUtils
    {
        public static double SignedDistanceTo(this Plane plane, XYZ p)
        {
            // This equals the true distance only for a unit normal, and it is positive on the
            // normal's side. With origin (0,0,0), normal (0,0,1) and point (1,2,5), the result is
            // 5.
            XYZ v = p - plane.Origin;
            return plane.Normal.DotProduct(v);
        }
        
        public static XYZ ProjectOnto(this Plane plane, XYZ point)
        {
            double signedDist = plane.SignedDistanceTo(point);
            // Moving the point back along the normal by its signed distance puts it on the plane,
            // so the example point maps to (1,2,0).
            return point - (signedDist * plane.Normal);
        }
        
        public static Vector3d ToVectorG3(this XYZ revitVector) => new Vector3d(revitVector.X, revitVector.Y, revitVector.Z);
        
        public static XYZ ToRevitXYZ(this Vector3d g3Vector) => new XYZ(g3Vector.x, g3Vector.y, g3Vector.z);
        
        public static BoundingBoxXYZ ToRevitBoundingBox(this AxisAlignedBox3d g3AlignedBox3D) => new BoundingBoxXYZ { Min = g3AlignedBox3D.Min.ToRevitXYZ(), Max = g3AlignedBox3D.Max.ToRevitXYZ() };
        
        public static BoundingBoxXYZ Scale(this BoundingBoxXYZ boundingBox, double scaleBy)
        {
            // Only Min and Max are used, so the source box's Transform is not carried into the
            // result.
            var g3BoundingBox = new AxisAlignedBox3d(boundingBox.Min.ToVectorG3(), boundingBox.Max.ToVectorG3());
            g3BoundingBox.Scale(scaleBy, scaleBy, scaleBy);
            return g3BoundingBox.ToRevitBoundingBox();
        }

        public static XYZ GetCenter(this BoundingBoxXYZ boundingBox)
        {
            XYZ translation = boundingBox.Max - boundingBox.Min;
            // This is the midpoint in box coordinates: Min (0,0,0) and Max (4,2,2) give (2,1,1).
            // The box Transform then maps it into model coordinates.
            XYZ center = boundingBox.Max - translation / 2;
            return boundingBox.Transform.Multiply(Transform.CreateTranslation(center)).Origin;
        }

        /// <summary>
        /// Returns a new <see cref="XYZ"/> instance from the current point but with a different Z coordinate.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="z"></param>
        /// <returns>A new <see cref="XYZ"/> instance.</returns>
        public static XYZ SetZ(this XYZ p, double z) => new XYZ(p.X, p.Y, z);
    }
}
