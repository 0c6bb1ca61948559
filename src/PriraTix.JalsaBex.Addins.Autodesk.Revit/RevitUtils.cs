/*
 * Converts points between the project's internal coordinates and its shared placement, which comes
 * from the active project location's position at the internal origin. The forward transform
 * rotates about Z by the project angle and then adds the east, north and elevation offsets. With
 * `negative` set, the same method undoes this: it subtracts the offsets first and then rotates by
 * the opposite angle. View orientations reuse this for the eye point and only rotate the direction
 * vectors. The file also holds small lookups for elements by class and name, and for cloud models.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

public static class RevitUtils
{
    public static XYZ GetRevitXYZ(Point3D d) {
        // An empty point yields null. Otherwise each component is unwrapped from its nullable
        // value and converted to feet.
        if (!d.IsEmpty) {
            return new XYZ(
                RevitExtensions.ToFeet(d.X.Value), 
                RevitExtensions.ToFeet(d.Y.Value), 
                RevitExtensions.ToFeet(d.Z.Value));
        }
        else
        {
            return null;
        }
    }

    public static ViewOrientation3D ConvertBasePoint(
        Document doc, XYZ c, XYZ view, XYZ up, bool negative = false
    ) => 
        ConvertBasePoint(GetProjectOrigin(doc), c, view, up, negative);

    static ViewOrientation3D ConvertBasePoint(ProjectPosition position, XYZ c, XYZ view, XYZ up, bool negative)
    {
        // Convert directions, for some reasons, they are converted in an opposite
        // way that the normal position.		
        var angle = (negative ? -1 : 1) * position.Angle;
        var x = view.X * Math.Cos(angle) - view.Y * Math.Sin(angle);
        var y = view.X * Math.Sin(angle) + view.Y * Math.Cos(angle);
        var newView = new XYZ(x, y, view.Z).Normalize();

        x = up.X * Math.Cos(angle) - up.Y * Math.Sin(angle);
        y = up.X * Math.Sin(angle) + up.Y * Math.Cos(angle);
        var newUp = new XYZ(x, y, up.Z).Normalize();

        return new ViewOrientation3D(ConvertBaseCoordinate(position, c, negative), newUp, newView);
    }
        

    public static XYZ ConvertBaseCoordinate(
        Document document, 
        XYZ point, 
        bool negative
    ) =>
        ConvertBaseCoordinate(GetProjectOrigin(document), point, negative);

    public static XYZ ConvertBaseCoordinate(
        ProjectPosition projectPosition,
        XYZ point,
        bool negative)
    {
        // Flipping the sign of every offset and of the angle turns the forward transform into its
        // inverse.
        var f = negative ? -1 : 1;
        var east = f * projectPosition.EastWest;
        var north = f * projectPosition.NorthSouth;
        var elevation = f * projectPosition.Elevation;
        var angle = f * projectPosition.Angle;

        // The inverse path translates before it rotates, reversing the forward order of rotate
        // then translate.
        if (negative)
        {
            point = new XYZ(point.X + east, point.Y + north, point.Z + elevation);
        }

        // Rotation on Z-Axis Only
        double newX = point.X * Math.Cos(angle) - point.Y * Math.Sin(angle);
        double newY = point.X * Math.Sin(angle) + point.Y * Math.Cos(angle);

        // Example with EastWest 10, Angle π/2: (1,0,0) rotates to (0,1,0), then shifts to
        // (10,1,0). The inverse shifts (10,1,0) back to (0,1,0) and rotates by −π/2 to recover
        // (1,0,0).
        return negative
            ? new XYZ(newX, newY, point.Z)
            : new XYZ(newX + east, newY + north, point.Z + elevation);
    }

    /// <summary>
    /// The position reported at the internal origin supplies the offsets and angle used by the
    /// conversions above.
    /// </summary>
    public static ProjectPosition GetProjectOrigin(this Document doc)
    {
        // Base Point Location
        XYZ zero = new XYZ(0, 0, 0);

        return doc.ActiveProjectLocation.GetProjectPosition(zero);
    }

    public static Plane CreatePlaneByNormalAndOrigin(XYZ normal, XYZ origin) =>
        Plane.CreateByNormalAndOrigin(normal, origin);

    /// <summary>
    /// Uses `string.Equals`, an exact case-sensitive match. It returns the first matching element,
    /// or null if none match.
    /// </summary>
    public static Element FindElementByName(Document document, Type targetType, string targetName) =>
        new FilteredElementCollector(document).OfClass(targetType)
            .FirstOrDefault(e => e.Name.Equals(targetName));

    /// <summary>
    /// Turns the document's visible path into a model path and reports whether it points to the
    /// cloud.
    /// </summary>
    public static bool GetIsModelInCloud(Document document) => 
        ModelPathUtils.ConvertUserVisiblePathToModelPath(document.PathName).CloudPath;
}
