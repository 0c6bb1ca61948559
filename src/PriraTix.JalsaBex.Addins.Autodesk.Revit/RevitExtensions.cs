/*
 * Extension helpers that connect Revit API types with JalsaBex models. They hide categories by
 * Category, convert lengths between metres and Revit's internal feet, and move points between
 * model and shared world coordinates. They also convert points to external and web-API types,
 * build section boxes, and check transactions and viewpoints. Values going into Revit pass through
 * ToFeet and values coming out pass through ToMeters, both via UnitUtils with metres as the
 * external unit. The coordinate methods and ToRevitBoundingBox take the east-west, north-south,
 * elevation and angle values from RevitUtils.GetProjectOrigin.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    internal static class RevitExtensions
    {
        /// <summary>
        /// Forwards to the ElementId overload; a null category throws NullReferenceException when
        /// Id is read.
        /// </summary>
        public static bool GetCategoryHidden(this View view, Category category)
        {
            return view.GetCategoryHidden(category.Id);
        }
        public static void SetCategoryHidden(this View view, Category category, bool hide)
        {
            view.SetCategoryHidden(category.Id, hide);
        }

        /// <summary>
        /// value must already be in internal units (feet); TryConvertFromMeters calls ToFeet first.
        /// The final false requests display rather than editing format.
        /// </summary>
        public static string MetersToStringWithUnit(this double value, Units revitUnits)
        {
            return UnitFormatUtils.Format(revitUnits, SpecTypeId.Length, value, false);
        }

        /// <summary>
        /// Evaluates the revit parameter unit as a JalsaBex length unit. In case of unknown unit, meters are returned
        /// </summary>
        public static JalsaBexLengthUnit GetJalsaBexLengthUnit(this Parameter parameter)
        {
            // The match is on the TypeId string, so a parameter shown in millimetres or inches
            // also returns Meters.
            var unit = parameter.GetUnitTypeId();
            if (unit.TypeId.Equals(UnitTypeId.Meters.TypeId)) return JalsaBexLengthUnit.Meters;
            if (unit.TypeId.Equals(UnitTypeId.Feet.TypeId)) return JalsaBexLengthUnit.Feet;
            return JalsaBexLengthUnit.Meters;
        }

        /// <summary>
        /// The input holds internal feet, and Meters names the target unit for
        /// ConvertFromInternalUnits: 3.28084 ft gives about 1.0 m.
        /// </summary>
        public static double ToMeters(this double feet)
        {
            return ToMeters(feet, JalsaBexLengthUnit.Meters);
        }

        private static double ToMeters(this double value, JalsaBexLengthUnit unit)
        {
            return UnitUtils.ConvertFromInternalUnits(value, GetNativeLengthUnit(unit));
        }

        /// <summary>
        /// Reverse of ToMeters: 1.0 m becomes about 3.28084 internal feet.
        /// </summary>
        public static double ToFeet(this double meters)
        {
            return ToFeet(meters, JalsaBexLengthUnit.Meters);
        }

        /// <summary>
        /// unit names the unit that value is given in; the result is in internal feet.
        /// </summary>
        public static double ToFeet(this double value, JalsaBexLengthUnit unit)
        {
            return UnitUtils.ConvertToInternalUnits(value, GetNativeLengthUnit(unit));
        }

        private static XYZ ToFeet(this Point3D point)
        {
            // Every component must have a value; a null X, Y or Z makes .Value throw
            // InvalidOperationException.
            return new XYZ(point.X.Value.ToFeet(), point.Y.Value.ToFeet(), point.Z.Value.ToFeet());
        }

        private static ForgeTypeId GetNativeLengthUnit(JalsaBexLengthUnit unit)
        {
            // Starts at Meters, so any enum value not listed below also maps to metres.
            ForgeTypeId nativeUnit = UnitTypeId.Meters;
            switch (unit)
            {
                case JalsaBexLengthUnit.Meters:
                    nativeUnit = UnitTypeId.Meters;
                    break;
                case JalsaBexLengthUnit.Feet:
                    nativeUnit = UnitTypeId.Feet;
                    break;
            }

            return nativeUnit;
        }

        /// <summary>
        /// Directly ported from https://adndevblog.typepad.com/aec/2014/01/getting-model-cs-between-shared-coord-sys-shared-and-pbp.html
        /// </summary>
        private static Transform GetXyzToWorldTransform(ProjectPosition projectPosition)
        {
            // note: not using relative translation here. this is done when SetPointWithElevation is called on Point3D In $JalsaBex.SourceRevit
            XYZ to_world_translation = new XYZ(
                projectPosition.EastWest,
                projectPosition.NorthSouth,
                projectPosition.Elevation);
            // The translation uses the project position's offsets, which are in internal feet.
            Transform xyz_to_world_translation =
                Transform.CreateTranslation(to_world_translation);

            Transform xyz_to_world_rotation =
                Transform.CreateRotation(XYZ.BasisZ, projectPosition.Angle);

            // The product applies the rotation to a point first and the translation second.
            // Example: with Angle 0 and EastWest 10, the point (1, 2, 3) becomes (11, 2, 3).
            Transform xyz_to_world = xyz_to_world_translation
                .Multiply(xyz_to_world_rotation);

            return xyz_to_world;
        }

        /// <summary>
        /// Directly ported from https://adndevblog.typepad.com/aec/2014/01/getting-model-cs-between-shared-coord-sys-shared-and-pbp.html
        /// </summary>
        private static Transform GetWorldToXyzTransform(ProjectPosition projectPosition)
        {
            // note: not using relative translation here. this is done when SetPointWithElevation is called on Point3D In $JalsaBex.SourceRevit
            XYZ to_world_translation = new XYZ(
                projectPosition.EastWest,
                projectPosition.NorthSouth,
                projectPosition.Elevation);
            Transform xyz_to_world_translation =
                Transform.CreateTranslation(to_world_translation);

            Transform xyz_to_world_rotation =
                Transform.CreateRotation(XYZ.BasisZ, projectPosition.Angle);

            Transform xyz_to_world = xyz_to_world_translation
                .Multiply(xyz_to_world_rotation);

            // Same composition as GetXyzToWorldTransform, inverted so the offset is removed before
            // rotating back; with Angle 0 and EastWest 10, (11, 2, 3) returns to (1, 2, 3).
            return xyz_to_world.Inverse;
        }

        /// <summary>
        /// Converts point to world coordinates defined by the transform.
        /// Directly ported from https://adndevblog.typepad.com/aec/2014/01/getting-model-cs-between-shared-coord-sys-shared-and-pbp.html
        /// </summary>
        public static XYZ ToWorldCoords(this XYZ point, Document document)
        {
            // The project position is read again on every call; no transform is kept between
            // points.
            ProjectPosition projectOrigin = RevitUtils.GetProjectOrigin(document);

            Transform xyz_to_world = GetXyzToWorldTransform(projectOrigin);

            return xyz_to_world.OfPoint(point);
        }

        /// <summary>
        /// Converts point to model coordinates defined by the transform.
        /// Directly ported from https://adndevblog.typepad.com/aec/2014/01/getting-model-cs-between-shared-coord-sys-shared-and-pbp.html
        /// </summary>
        public static XYZ ToModelCoords(this XYZ point, Document document)
        {
            ProjectPosition projectOrigin = RevitUtils.GetProjectOrigin(document);

            Transform world_to_xyz = GetWorldToXyzTransform(projectOrigin);
            
            return world_to_xyz.OfPoint(point);
        }

        public static Point3D ToExternalPoint3D(this XYZ point)
        {
            // Revit coordinates are internal feet, so each component is converted to metres.
            return new Point3D(point.X.ToMeters(), point.Y.ToMeters(), point.Z.ToMeters());
        }
        public static global::JalsaBex.Common.WebAPI.Models.Model.v2.Point3D ToWebApiPoint3DFeetToMeters(this XYZ point)
        {
            return new global::JalsaBex.Common.WebAPI.Models.Model.v2.Point3D(point.X.ToMeters(), point.Y.ToMeters(), point.Z.ToMeters());
        }
        public static global::JalsaBex.Common.WebAPI.Models.Model.v2.Point3D ToWebApiVector3D(this XYZ point)
        {
            // Components are copied unchanged, with no feet-to-metre conversion, unlike
            // ToWebApiPoint3DFeetToMeters.
            return new global::JalsaBex.Common.WebAPI.Models.Model.v2.Point3D(point.X, point.Y, point.Z);
        }
        private static XYZ ToRadians(this Point3D degrees)
        {
            // Every component must have a value, or .Value throws.
            return new XYZ(degrees.X.Value.ToRadians(), degrees.Y.Value.ToRadians(), degrees.Z.Value.ToRadians());
        }

        public static BoundingBoxXYZ ToRevitBoundingBox(this SectionBox sectionBox, Document document)
        {
            BoundingBoxXYZ m_holder = null;
            // Returns null when the section box is null, its center is null, or the center reports
            // IsEmpty.
            if (sectionBox?.Center?.IsEmpty == false)
            {
                m_holder = new BoundingBoxXYZ();

                // Center and Size arrive in metres and are converted to internal feet; only the Z
                // part of Rotation is used below.
                XYZ center_xyz = sectionBox.Center.ToFeet();
                XYZ rotation_radians = sectionBox.Rotation.ToRadians();

                XYZ size_xyz = sectionBox.Size.ToFeet();

                ProjectPosition project_origin = RevitUtils.GetProjectOrigin(document);
                XYZ project_origin_xyz = new XYZ(project_origin.EastWest, project_origin.NorthSouth, project_origin.Elevation);

                // ah ha: these coordinates are not local to the project origin like the others, need to move to origin first
                // AND I think the min/max above are offset from where you might expect
                XYZ xyz_min = (-size_xyz) / 2D;
                // The box sits around the local origin with half the size on each side. For
                // example, a 2 m cube gives Min about (-3.28, -3.28, -3.28) ft and Max about
                // (3.28, 3.28, 3.28) ft; all placement goes into Transform.
                XYZ xyz_max = size_xyz / 2D;

                m_holder.Min = xyz_min;
                m_holder.Max = xyz_max;

                Transform _transform = Transform.Identity;

                // rotate first
                Transform transform_rot = Transform.CreateRotation(XYZ.BasisZ, project_origin.Angle);
                Transform transform_trans_0 = Transform.CreateTranslation(-project_origin_xyz);
                // Multiply applies its right-hand operand to points first, so points see the chain
                // in reverse order. The box is rotated by its own Z angle, moved to the center,
                // moved by minus the project position, and then turned back by the project angle.
                _transform = _transform.Multiply(transform_rot.Inverse);

                _transform = _transform.Multiply(transform_trans_0);

                // move to point within the project before rotating it
                Transform transform_trans_1 = Transform.CreateTranslation(center_xyz);
                _transform = _transform.Multiply(transform_trans_1);

                // now rotate in place
                Transform transform_rot2 = Transform.CreateRotation(XYZ.BasisZ, rotation_radians.Z);
                _transform = _transform.Multiply(transform_rot2);

                m_holder.Transform = _transform;
            }

            return m_holder;
        }

        /// <summary>
        /// Returns a new AutoRollbackTransaction for this document and name; the caller holds the
        /// returned object.
        /// </summary>
        public static AutoRollbackTransaction StartTransaction(this Document document, string name)
        {
            return new AutoRollbackTransaction(document, name);
        }

		public static bool HasSectioningEnabled(this IssueViewpoint issueViewpoint)
        {
            //analog to check in IssueViewpoint::ToRevitViewpoint()
			var viewState = issueViewpoint.ViewState;
			// A null ViewState gives false, and so does any clip mode other than SectionBox.
			return viewState?.ClipMode is ViewpointClipMode.SectionBox;
        }
	}
}
