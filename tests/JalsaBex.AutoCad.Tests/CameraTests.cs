/*
 * Checks how CameraInformationHelper reads the active drawing's current view as a camera in
 * meters, and how it zooms the view onto a saved selection of elements. Each test opens a new
 * document through Drawing, then either edits its view or adds lines to it. It then calls the
 * helper and reads the result or the view back. Selection and AssertClose are imported by other
 * AutoCAD test classes through using static.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Xunit;

namespace JalsaBex.AutoCad.Tests
{
    // ShowView is not run here: it names WPF's MessageBox, which Mono cannot load.
    [Collection("AutoCAD document")]
    public class CameraTests
    {
        [Fact]
        public void The_camera_of_an_orthogonal_view_is_read_in_meters()
        {
            // Millimetre units mean every length in the view is divided by 1000 on its way to
            // meters.
            var document = Drawing.Open(UnitsValue.Millimeters);
            var view = document.Editor.GetCurrentView();
            view.Target = new Point3d(1000, 2000, 300);
            // The camera is expected at the target plus this vector, length included: (1000, 2000,
            // 300) plus (0, -2, 0) is (1000, 1998, 300) mm, read back as (1, 1.998, 0.3) m.
            view.ViewDirection = new Vector3d(0, -2, 0);
            view.Height = 3000;
            view.Width = 4000;
            // The helper reads the active document's current view, so the edited view record is
            // written back before the read.
            document.Editor.SetCurrentView(view);

            var camera = CameraInformationHelper.GetCameraInformation();

            Assert.Equal(CameraViewType.Orthographic, camera.CameraViewType);
            AssertClose(new Point3D(1, 1.998, 0.3), camera.Position);
            // Direction is the view direction reversed and normalized, so (0, -2, 0) becomes (0,
            // 1, 0).
            AssertClose(new Point3D(0, 1, 0), camera.Direction);
            AssertClose(new Point3D(0, 0, 1), camera.UpVector);
            // The 3000 by 4000 mm view comes back as half sizes in meters, 1.5 and 2, while
            // ViewToWorldScale below carries the full 3 m height.
            Assert.Equal(1.5, camera.OrthoHeight.Value, 9);
            Assert.Equal(2, camera.OrthoWidth.Value, 9);
            Assert.Equal(3, camera.ViewToWorldScale, 9);
        }

        [Fact]
        public void A_perspective_view_gives_its_lens_length_and_the_default_field_of_view_without_ortho_sizes()
        {
            var document = Drawing.Open(UnitsValue.Meters);
            var view = document.Editor.GetCurrentView();
            view.PerspectiveEnabled = true;
            view.LensLength = 35;
            document.Editor.SetCurrentView(view);

            var camera = CameraInformationHelper.GetCameraInformation();

            Assert.Equal(CameraViewType.Perspective, camera.CameraViewType);
            // With perspective on, FieldOfView carries the lens length itself, 35, and FOV is the
            // default 40 degrees in radians, about 0.698.
            Assert.Equal(35, camera.FieldOfView);
            Assert.Equal(40 * Math.PI / 180, camera.FOV.Value, 12);
            // Ortho sizes are null, not zero, for a perspective camera.
            Assert.Null(camera.OrthoHeight);
        }

        [Fact]
        public void Zooming_to_an_issues_elements_frames_their_extents()
        {
            var document = Drawing.Open(UnitsValue.Millimeters);
            var first = document.AddLine(new Point3d(0, 0, 0), new Point3d(4, 2, 0));
            var second = document.AddLine(new Point3d(1, 1, 0), new Point3d(6, 3, 1));
            // The two selected lines span (0, 0, 0) to (6, 3, 1); this much larger third line is
            // left out of the selection, so it must not widen the frame.
            document.AddLine(new Point3d(-50, -50, 0), new Point3d(50, 50, 0));

            CameraInformationHelper.ZoomToSelectedElements(Selection(first, second));

            var view = document.Editor.GetCurrentView();
            // The view is expected to fit the extents with no margin: 6 by 3, centred on (3, 1.5).
            Assert.Equal(6, view.Width, 9);
            Assert.Equal(3, view.Height, 9);
            Assert.Equal(3, view.CenterPoint.X, 9);
            Assert.Equal(1.5, view.CenterPoint.Y, 9);
            // The camera then sits over that centre at the extents' top Z of 1, that is (3, 1.5,
            // 1) mm, read as meters.
            AssertClose(new Point3D(0.003, 0.0015, 0.001), CameraInformationHelper.GetCameraInformation().Position);
        }

        [Fact]
        public void Zooming_fails_when_none_of_the_elements_is_left_in_the_drawing()
        {
            var document = Drawing.Open();
            var erased = document.AddLine(new Point3d(0, 0, 0), new Point3d(1, 1, 0));
            // The drawing's only element is erased in its own committed transaction, so its saved
            // handle no longer resolves.
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                transaction.GetObject(erased, OpenMode.ForWrite).Erase();
                transaction.Commit();
            }

            // With nothing left to frame, the helper throws InvalidOperationException rather than
            // zooming to an empty extent.
            Assert.Throws<InvalidOperationException>(() => CameraInformationHelper.ZoomToSelectedElements(Selection(erased)));
        }

        /// <summary>
        /// Builds one saved selection entry for a document named by file name, with each id stored
        /// as the decimal string of its handle, in argument order.
        /// </summary>
        internal static SelectedElementsInfo Selection(params ObjectId[] ids) => new SelectedElementsInfo
        {
            SelectedElements = new System.Collections.Generic.List<DocumentSelectedElements>
            {
                new DocumentSelectedElements(DocumentId.CreateFromFilename("Level 1.dwg"))
                {
                    ElementsId = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(ids, id => id.Handle.Value.ToString())),
                },
            },
        };

        /// <summary>
        /// Compares the coordinates one at a time, rounded to the given number of decimal places;
        /// X, Y and Z must be set on both points, because Value is read.
        /// </summary>
        internal static void AssertClose(Point3D expected, Point3D actual, int precision = 9)
        {
            Assert.Equal(expected.X.Value, actual.X.Value, precision);
            Assert.Equal(expected.Y.Value, actual.Y.Value, precision);
            Assert.Equal(expected.Z.Value, actual.Z.Value, precision);
        }
    }
}
