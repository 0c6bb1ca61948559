/*
 * Data shape for an oriented box: a type tag, version, box coordinates as nested lists and a
 * rotation list, none of them given defaults.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{
    public class OrientedBox
    {
        public const string JSON_TYPE = "OrientedBox3D";

        public string Type { get; set; }

        public int Version { get; set; }

        public List<List<double>> Box { get; set; }

        public List<double> Rotation { get; set; }
    }
}
