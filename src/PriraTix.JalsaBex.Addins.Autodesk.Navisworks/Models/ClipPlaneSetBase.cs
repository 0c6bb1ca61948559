/*
 * Defines the shapes used as clip-plane data: a single plane, and a set that either lists planes
 * or carries an oriented section box. Each shape defaults its Type tag to its JSON_TYPE constant
 * and its Version to 1.
 */
using System;
using System.Collections.Generic;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{
    internal class ClipPlane
    {
        public const string JSON_TYPE = "ClipPlane";

        public ClipPlane(Point3D normal, double distance, bool enabled = true)
        {
            // The normal is flattened into a three-element list in X, Y, Z order from each
            // coordinate's Value.
            Normal = new List<double>
            {
                normal.X.Value,
                normal.Y.Value,
                normal.Z.Value
            };

            Distance = distance;
            Enabled = enabled;
        }

        public List<double> Normal { get; set; }

        public double Distance { get; set; }

        public bool Enabled { get; set; }

        public string Type { get; set; } = JSON_TYPE;

        public int Version { get; set; } = 1;
    }

    internal abstract class ClipPlaneSetBase
    {
        public const string JSON_TYPE = "ClipPlaneSet";

        public bool Enabled { get; set; }

        public string Type { get; set; } = JSON_TYPE;

        public int Version { get; set; } = 1;
    }

    internal class ClipPlaneSetForClippingPlanes : ClipPlaneSetBase
    {
        public List<ClipPlane> Planes { get; set; }

        public bool Linked { get; set; }
    }

    internal class ClipPlaneSetForSectionBox : ClipPlaneSetBase
    {
        public OrientedBox OrientedBox { get; set; }
    }
}
