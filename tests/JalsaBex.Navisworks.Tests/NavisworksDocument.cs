using System;
using Autodesk.Navisworks.Api;

namespace JalsaBex.Navisworks.Tests
{
    /// <summary>A Navisworks session on the stand-in: the active document with the models a test appends.</summary>
    internal static class NavisworksDocument
    {
        /// <summary>
        /// This replaces any active document left by an earlier test.
        /// </summary>
        public static Document OpenNew(Units units = Units.Meters)
        {
            var document = new Document { Title = "Tower.nwd", Units = units };
            Application.ActiveDocument = document;
            return document;
        }

        /// <summary>Appends a model (a file of the federated document) whose elements are the named items.</summary>
        public static Model AddModel(this Document document, string fileName, params ModelItem[] elements)
        {
            // The root item is named after the file, and every item gets its own InstanceGuid.
            var root = new ModelItem { DisplayName = fileName, InstanceGuid = Guid.NewGuid() };
            foreach (var element in elements)
            {
                root.AddChild(element);
            }

            // The file name is passed twice, for both names the model takes.
            var model = new Model(root, fileName, fileName);
            document.Models.Add(model);
            return model;
        }

        public static ModelItem Element(string name) => new ModelItem { DisplayName = name, InstanceGuid = Guid.NewGuid() };
    }
}
