/*
 * Checks how ModelObjectsHelper saves the implied selection and the hidden elements of the active
 * drawing as handle strings per document, and how saved handles become ObjectIds again. Each test
 * builds its lines through Drawing and compares handles as decimal strings, the form the helper
 * stores.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using Xunit;
using static JalsaBex.AutoCad.Tests.CameraTests;

namespace JalsaBex.AutoCad.Tests
{
    [Collection("AutoCAD document")]
    public class ModelObjectsTests
    {
        [Fact]
        public void The_selected_elements_are_saved_by_handle_and_found_again_unless_erased()
        {
            var document = Drawing.Open();
            var kept = document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0));
            var erased = document.AddLine(new Point3d(0, 0, 0), new Point3d(0, 1, 0));
            document.AddLine(new Point3d(0, 0, 0), new Point3d(0, 0, 1));
            // Only the first two of the three lines are selected.
            document.Editor.SetImpliedSelection(new[] { kept, erased });

            // The selection is captured before the erase, so both handles are saved.
            var selected = ModelObjectsHelper.GetSelectedElements();
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                transaction.GetObject(erased, OpenMode.ForWrite).Erase();
                transaction.Commit();
            }

            var saved = selected.SelectedElements.Single();
            // The document is identified by its full path.
            Assert.Equal(@"C:\Projects\Tower\Level 1.dwg", saved.DocumentId.Filename);
            // Handles are kept in selection order.
            Assert.Equal(new[] { kept.Handle.Value.ToString(), erased.Handle.Value.ToString() }, saved.ElementsId);
            // An entry that is not a number and the erased line both resolve to nothing, so only
            // the kept line comes back.
            saved.ElementsId.Add("not-a-handle");
            Assert.Equal(new[] { kept }, ModelObjectsHelper.GetObjectIdFromSelectedElements(selected));
        }

        [Fact]
        public void Nothing_selected_saves_no_selection()
        {
            Drawing.Open().AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0));

            // With no implied selection the helper returns null rather than an empty list.
            Assert.Null(ModelObjectsHelper.GetSelectedElements());
        }

        [Fact]
        public void Hidden_elements_are_the_invisible_ones_and_those_on_layers_off_or_frozen_each_once()
        {
            var document = Drawing.Open();
            // Four of the five lines below are hidden in different ways: invisible on layer 0, or
            // on a layer that is off, frozen, or both.
            document.AddLayer("Off", off: true);
            document.AddLayer("Frozen", frozen: true);
            document.AddLayer("FrozenAndOff", off: true, frozen: true);
            document.AddLayer("Shown");
            var invisible = document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), visible: false);
            var onOff = document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "Off");
            var onFrozen = document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "Frozen");
            var onFrozenAndOff = document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "FrozenAndOff");
            document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "Shown");

            // Single: all the hidden elements of the drawing come in one document entry.
            var hidden = ModelObjectsHelper.GetAllHiddenElements().HiddenElements.Single().ElementsId;

            var expected = new[] { invisible, onOff, onFrozen, onFrozenAndOff }.Select(id => id.Handle.Value.ToString());
            // Both sides are sorted because the helper's order is not part of the rule; equal
            // sequences also show that the line on the frozen-and-off layer is listed once.
            Assert.Equal(expected.OrderBy(h => h), hidden.OrderBy(h => h));
        }

        [Fact]
        public void A_drawing_with_everything_shown_has_no_hidden_elements()
        {
            var document = Drawing.Open();
            document.AddLayer("Shown");
            document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 0, 0), "Shown");

            // With nothing hidden the result is null, not an entry with no ids.
            Assert.Null(ModelObjectsHelper.GetAllHiddenElements());
        }
    }
}
