/*
 * Test helpers that build AutoCAD drawings. Open creates a document with the given length units
 * and makes it the active one. AddLine and AddLayer write into that document's database, each in
 * its own committed transaction. The helpers under test read the active document, so a test calls
 * Open first and then fills the document it returns.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace JalsaBex.AutoCad.Tests
{
    /// <summary>The tests share AutoCAD's one active document, so they run one at a time.</summary>
    [CollectionDefinition("AutoCAD document", DisableParallelization = true)]
    public class AutoCadDocumentCollection
    {
    }

    /// <summary>Fills the stand-in's drawing the way a user's drawing would be, and makes it the active document.</summary>
    internal static class Drawing
    {
        public static Document Open(UnitsValue units = UnitsValue.Millimeters)
        {
            // Every drawing gets the same path, which ModelObjectsTests checks back as the saved
            // document's file name.
            var document = new Document(@"C:\Projects\Tower\Level 1.dwg");
            // The units set here give the factor between drawing lengths and meters: millimetres
            // by default, so 1 m is 1000 units.
            document.Database.Insunits = units;
            // Each call replaces the active document, so a test sees nothing that an earlier test
            // drew.
            Application.DocumentManager.MdiActiveDocument = document;
            return document;
        }

        /// <summary>
        /// Appends a line to model space and returns its ObjectId, whose handle is what the helpers
        /// save; the layer and visibility arguments let tests build hidden elements.
        /// </summary>
        public static ObjectId AddLine(this Document document, Point3d start, Point3d end, string layer = "0", bool visible = true)
        {
            var database = document.Database;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var line = new Line(start, end) { Layer = layer, Visible = visible };
                var id = modelSpace.AppendEntity(line);
                // Registering the new line with the transaction before the commit makes it part of
                // the database.
                transaction.AddNewlyCreatedDBObject(line, true);
                transaction.Commit();
                return id;
            }
        }

        /// <summary>
        /// Adds a layer with its off and frozen flags; the tests call it before adding lines to
        /// that layer by name.
        /// </summary>
        public static void AddLayer(this Document document, string name, bool off = false, bool frozen = false)
        {
            var database = document.Database;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForWrite);
                layers.Add(new LayerTableRecord { Name = name, IsOff = off, IsFrozen = frozen });
                transaction.Commit();
            }
        }
    }
}
