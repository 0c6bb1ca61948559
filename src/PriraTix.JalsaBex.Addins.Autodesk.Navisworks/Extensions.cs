/*
 * Extension helpers that read Navisworks property values as strings, test model tree shape and
 * instance links, and serialize external clip planes and section boxes to JSON. The plane ToJson
 * reverses each plane through NegateDirection before serializing it, while
 * FromNavisworksClipPlanesToJson serializes planes as given. A section box without a center falls
 * back to the plane ToJson with a placeholder plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.DocumentParts;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Newtonsoft.Json;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;
using ClipPlane = PriraTix.JalsaBex.Data.ExternalServiceObjects.ClipPlane;
using Transform3D = Autodesk.Navisworks.Api.Transform3D;
using Vector3D = Autodesk.Navisworks.Api.Vector3D;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
  public static class Extensions
  {
    /// <summary>
    /// GetValueAsString accepts a null property, so a lookup that finds nothing gives a null string
    /// instead of an exception.
    /// </summary>
    public static string GetPropertyDisplayStringByName(this ModelItem source, string categoryName,
      string propertyName)
      => source.PropertyCategories.FindPropertyByName(categoryName, propertyName).GetValueAsString();

    public static string GetPropertyDisplayStringByDisplayName(this ModelItem source, string categoryDisplayName,
      string propertyDisplayName)
      => source.PropertyCategories.FindPropertyByDisplayName(categoryDisplayName, propertyDisplayName)
        .GetValueAsString();

    /// <summary>
    /// Only display-string and Int32 values are converted; a null property or any other value type
    /// gives null.
    /// </summary>
    public static string GetValueAsString(this DataProperty property)
    {
      string result = null;

      if (property != null)
        if (property.Value.IsDisplayString)
          result = property.Value.ToDisplayString();
        else if (property.Value.IsInt32)
          result = property.Value.ToInt32().ToString();

      return result;
    }

    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
      => source.Where(x => x != null);

    public static global::Autodesk.Navisworks.Api.Point3D ToNavisworksPoint3D(this Point3D source)
      => NavisworksHelpers.GetNavisworksPoint3D(source);

    private static Point3D Negate(this Point3D source)
      => new Point3D(
        source.X.Value * -1,
        source.Y.Value * -1,
        source.Z.Value * -1);

    /// <summary>
    /// The reversed copy is always enabled, whatever the source flag; a direction of (0, 1, 0)
    /// becomes (0, -1, 0).
    /// </summary>
    public static ClipPlane NegateDirection(this ClipPlane source)
      => new ClipPlane
      {
        Location = source.Location,
        Distance = source.Distance,
        Direction = source.Direction.Negate(),
        Enabled = true
      };

    /// <summary>
    /// The copy is enabled only when both the source plane and enableAll are true.
    /// </summary>
    public static ClipPlane Enable(this ClipPlane source, bool enableAll)
      => new ClipPlane
      {
        Location = source.Location,
        Distance = source.Distance,
        Direction = source.Direction,
        Enabled = source.Enabled && enableAll
      };

    /// <summary>
    /// Distances are computed from the reversed planes. isEnabled sets only the set-level flag,
    /// because NegateDirection leaves every reversed plane enabled.
    /// </summary>
    public static string ToJson(this IList<ClipPlane> clipPlanes, Document document, bool isEnabled)
    {
      var oppositeDirectionClipPlanes = clipPlanes.Select(cp => cp.NegateDirection()).ToList();

      return JsonConvert.SerializeObject(new ClipPlaneSetForClippingPlanes
      {
        Linked = false,
        Enabled = isEnabled,
        Planes = oppositeDirectionClipPlanes.Select(cp => new Models.ClipPlane(cp.Direction,
            NavisworksHelpers.CalculateClippingPlaneDistance(cp), cp.Enabled))
          .ToList()
      });
    }


    public static string ToJson(this SectionBox source, Document document)
    {
      // With no box or no center, one placeholder plane at the origin facing +Y is serialized as a
      // disabled set, so callers still get clipping JSON.
      if (source?.Center == null || source.Center.IsEmpty)
        return new List<ClipPlane>
          {
            new ClipPlane
            {
              Direction = new Point3D(0, 1, 0),
              Location = new Point3D(0, 0, 0)
            }
          }
          .ToJson(document, false);

      // Each corner lies half the size from the center on each axis: center (10, 0, 0) with size
      // (4, 2, 2) gives min (8, -1, -1) and max (12, 1, 1).
      var center = source.Center.ToNavisworksPoint3D();
      var size = source.Size.ToNavisworksPoint3D().ToVector3D();
      var minPoint = center.Subtract(size.Divide(2));
      var maxPoint = center.Add(size.Divide(2));

      var lowerBound = new List<double> {minPoint.X, minPoint.Y, minPoint.Z};
      var upperBound = new List<double> {maxPoint.X, maxPoint.Y, maxPoint.Z};
      var rotation = new List<double> {source.Rotation.X.Value, source.Rotation.Y.Value, source.Rotation.Z.Value};

      return JsonConvert.SerializeObject(new ClipPlaneSetForSectionBox
      {
        Enabled = true,
        OrientedBox = new OrientedBox
        {
          Version = 1,
          Type = "OrientedBox3D",
          Box = new List<List<double>> {lowerBound, upperBound},
          Rotation = rotation
        }
      });
    }

    /// <summary>
    /// Each plane keeps its direction, raw distance and Enabled flag, and the set as a whole is
    /// always enabled.
    /// </summary>
    public static string FromNavisworksClipPlanesToJson(this IList<ClipPlane> clipPlanes,
      Document document,
      bool linked)
      => JsonConvert.SerializeObject(new ClipPlaneSetForClippingPlanes
      {
        Linked = linked,
        Enabled = true,
        Planes = clipPlanes
          .Select(cp => new Models.ClipPlane(cp.Direction, cp.Distance, cp.Enabled)).ToList()
      });

    /// <summary>
    /// True when the item has a model and none of its direct children do.
    /// </summary>
    public static bool IsLeafModel(this ModelItem modelItem)
      => modelItem.HasModel && modelItem.Children.All(x => !x.HasModel);

    /// <summary>
    /// Walks up from modelToCheck's root item and matches by instance against the candidate's root
    /// item.
    /// </summary>
    public static bool IsAncestorOrSelfOf(this Model ancestorCandidate, Model modelToCheck)
      => modelToCheck.RootItem.AncestorsAndSelf.Any(mi => mi.IsSameInstance(ancestorCandidate.RootItem));

    public static void AddRange<T>(this HashSet<T> source, IEnumerable<T> items)
    {
      foreach (var item in items)
        source.Add(item);
    }

    public static bool IsContainer(this ModelItem source) => source.IsCollection || source.IsLayer || source.HasModel;
  }
}
