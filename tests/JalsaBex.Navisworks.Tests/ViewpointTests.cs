/*
 * Builds a Navisworks document in millimetres with three elements in one model, hides one, selects
 * another and sets up a perspective view with an enabled oriented clip box. It then checks the
 * camera, section box, hidden elements and selected elements that NavisworksHelpers exports, whose
 * coordinates come back in metres. The hidden element list is then passed back to
 * NavisworksSearchEngine to find the model items again, and its progress steps are collected. A
 * second test covers an orthographic view with clipping left off and nothing selected.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Xunit;
using Point3D = Autodesk.Navisworks.Api.Point3D;

namespace JalsaBex.Navisworks.Tests
{
    /// <summary>
    /// The viewpoint parts NavisworksModelInformationProvider reads from the active view (camera, section box,
    /// hidden and selected elements), through NavisworksHelpers on a document in millimetres.
    /// </summary>
    public class ViewpointTests
    {
        [Fact]
        public void Viewpoint_FromTheActiveView()
        {
            // With millimetre units, every coordinate below is expected divided by 1000: the
            // position (1000, 2000, 3000) is exported as (1, 2, 3).
            var document = NavisworksDocument.OpenNew(Units.Millimeters);
            var duct = NavisworksDocument.Element("Duct");
            var beam = NavisworksDocument.Element("Beam");
            var wall = NavisworksDocument.Element("Wall");
            var model = document.AddModel("Tower-MEP.nwc", duct, beam, wall);
            beam.IsHidden = true;
            document.CurrentSelection.CopyFrom(new[] { duct });
            var view = new Viewpoint { Projection = ViewpointProjection.Perspective, Position = new Point3D(1000, 2000, 3000) };
            // The target differs from the position only in Y, so the exported direction normalises
            // to (0, 1, 0) whatever the 10000 mm distance.
            view.PointAt(new Point3D(1000, 12000, 3000));
            // The box runs from the origin to (2000, 4000, 6000), so its centre (1000, 2000, 3000)
            // and size are expected as (1, 2, 3) and (2, 4, 6).
            view.ClipPlanes.SetOrientedBox(new BoundingBox3D(new Point3D(0, 0, 0), new Point3D(2000, 4000, 6000)), Rotation3D.Identity);
            // Enabling the clip planes is what makes the section box exported; the second test
            // leaves them off and gets null.
            view.ClipPlanes.Enabled = true;

            var camera = NavisworksHelpers.GenerateCameraInformation(document, view);
            var sectionBox = NavisworksHelpers.ExportSectionBoxModel(document, view);
            var hidden = NavisworksHelpers.GetHiddenElementModels(document).HiddenElements.Single();
            var selected = NavisworksHelpers.GetSelectedElementModels(document).SelectedElements.Single();

            Assert.Equal(CameraViewType.perspective, camera.CameraViewType);
            AssertPoint(1, 2, 3, camera.Position);
            AssertPoint(0, 1, 0, camera.Direction);
            AssertPoint(0, 0, 1, camera.UpVector);
            AssertPoint(1, 2, 3, sectionBox.Center);
            AssertPoint(2, 4, 6, sectionBox.Size);
            Assert.Equal(new[] { beam.InstanceGuid.ToString() }, hidden.ElementsId);
            Assert.Equal(new[] { duct.InstanceGuid.ToString() }, selected.ElementsId);
            // Both lists point to the same document, and that id is the one
            // GetOrCreateModelUniqueId gives the model that holds the elements.
            Assert.Equal(hidden.DocumentId.Guid, selected.DocumentId.Guid);
            Assert.Equal(hidden.DocumentId.Guid, model.GetOrCreateModelUniqueId().Guid);

            // Restoring the view state finds the hidden elements back, and reports its steps.
            var steps = new ConcurrentQueue<string>();
            // Each reported step name is enqueued; the queue is concurrent because the test polls
            // it below for up to 5000 ms rather than reading it once.
            var restored = NavisworksSearchEngine.FindModelItemsFromSavedCollection(document, new[] { hidden }, new ProgressWithCancellation<ReportProgress>(p => steps.Enqueue(p.CurrentStep), CancellationToken.None));
            Assert.Equal(new[] { beam }, restored);
            Assert.True(SpinWait.SpinUntil(() => steps.Contains("Restore elements visibility discovering models"), 5000));
        }

        [Fact]
        public void Viewpoint_WithoutSectioningOrSelection()
        {
            var document = NavisworksDocument.OpenNew();
            document.AddModel("Tower-ARC.nwc", NavisworksDocument.Element("Wall"));
            // An orthographic projection is expected to come out as CameraViewType.isometric.
            var view = new Viewpoint { Projection = ViewpointProjection.Orthographic, Position = new Point3D(0, 0, 10), HeightField = 20 };
            // The box is set but ClipPlanes.Enabled is not, so no section box is exported.
            view.ClipPlanes.SetOrientedBox(new BoundingBox3D(new Point3D(0, 0, 0), new Point3D(1, 1, 1)), Rotation3D.Identity);

            var camera = NavisworksHelpers.GenerateCameraInformation(document, view);

            Assert.Equal(CameraViewType.isometric, camera.CameraViewType);
            Assert.Equal(10, camera.OrthoHeight);
            Assert.Null(NavisworksHelpers.ExportSectionBoxModel(document, view)); // a section box that is off is not exported
            // An empty hidden list is returned rather than null when nothing is hidden.
            Assert.Empty(NavisworksHelpers.GetHiddenElementModels(document).HiddenElements);
            // With nothing selected the whole selection model is null, unlike the hidden elements
            // above.
            Assert.Null(NavisworksHelpers.GetSelectedElementModels(document));
        }

        /// <summary>
        /// Compares each coordinate to 6 decimal places, which absorbs rounding from the unit
        /// conversion and normalisation.
        /// </summary>
        private static void AssertPoint(double x, double y, double z, PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D point)
        {
            Assert.Equal(x, point.X.Value, 6);
            Assert.Equal(y, point.Y.Value, 6);
            Assert.Equal(z, point.Z.Value, 6);
        }
    }
}
