/*
 * Checks how SectioningHelper writes a saved section box or saved clipping planes into the active
 * drawing as sections, and how it reads the box back. Saved values are in meters and the sections
 * are in drawing units, so with millimetres every length is multiplied by 1000 on the way in and
 * divided on the way out. Sections lists the drawing's sections in the section manager's order, so
 * each one can be matched to the saved item it came from.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Xunit;
using static JalsaBex.AutoCad.Tests.CameraTests;

namespace JalsaBex.AutoCad.Tests
{
    // ExportClippingPlanes is not run here: it names WPF's MessageBox, which Mono cannot load.
    [Collection("AutoCAD document")]
    public class SectioningTests
    {
        [Fact]
        public void A_saved_section_box_becomes_a_volume_section_in_drawing_units_and_is_read_back_in_meters()
        {
            var document = Drawing.Open(UnitsValue.Millimeters);
            // Center (1, 2, 3) m is (1000, 2000, 3000) mm, and the rotation is in degrees about Z.
            var box = new SectionBox { Center = new Point3D(1, 2, 3), Size = new Point3D(4, 6, 2), Rotation = new Point3D(0, 0, 30) };

            SectioningHelper.RestoreSectionBoxIntoActiveView(box);
            var readBack = SectioningHelper.ExportSectionBox();

            var section = Sections(document).Single();
            Assert.Equal(SectionState.Volume, section.State);
            // The height above the section line is 1000 mm, half of the box's 2 m height.
            Assert.Equal(1000, section.Height(SectionHeight.HeightAboveSectionLine), 9);
            AssertClose(box.Center, readBack.Center);
            AssertClose(box.Size, readBack.Size);
            // Folding into 0 to 180 lets a read-back of 210 or -150 count as 30.
            Assert.Equal(30, ((readBack.Rotation.Z.Value % 180) + 180) % 180, 9); // a box turned half a turn is the same box
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-8)] // below zero
        public void A_section_box_around_the_selected_elements_spans_their_extents(double shift)
        {
            var document = Drawing.Open(UnitsValue.Millimeters);
            var first = document.AddLine(new Point3d(0, 0, 1 + shift), new Point3d(2, 3, 1 + shift));
            var second = document.AddLine(new Point3d(1, 1, 5 + shift), new Point3d(5, 2, 7 + shift));

            // This overload builds the box from the selected elements' extents instead of from a
            // saved box.
            SectioningHelper.RestoreSectionBoxIntoActiveView(Selection(first, second));
            var box = SectioningHelper.ExportSectionBox();

            // The extents run from (0, 0, 1 + shift) to (5, 3, 7 + shift) mm, so the centre is
            // (2.5, 1.5, 4 + shift) mm; with shift -8 its Z is -0.004 m.
            AssertClose(new Point3D(0.0025, 0.0015, (4 + shift) / 1000), box.Center);
            // The 5 by 3 by 6 mm extents read back with X and Y swapped, as the box is turned 90
            // degrees.
            AssertClose(new Point3D(0.003, 0.005, 0.006), box.Size); // turned a quarter turn
            Assert.Equal(90, box.Rotation.Z.Value, 9);
        }

        [Fact]
        public void Saved_clipping_planes_replace_the_section_box_with_one_plane_section_each()
        {
            var document = Drawing.Open(UnitsValue.Millimeters);
            // A box is restored first, so the test can show that the planes remove it.
            SectioningHelper.RestoreSectionBoxIntoActiveView(new SectionBox { Center = new Point3D(0, 0, 0), Size = new Point3D(1, 1, 1), Rotation = new Point3D(0, 0, 0) });
            var planes = new List<ClipPlane>
            {
                new ClipPlane { Location = new Point3D(1, 2, 3), Direction = new Point3D(0, 0, -1), Enabled = true },
                new ClipPlane { Location = new Point3D(4, 0, 0), Direction = new Point3D(1, 0, 0), Enabled = true },
            };

            SectioningHelper.RestoreClippingPlanesIntoActiveView(planes);

            // No box is read back once the planes are restored.
            Assert.Null(SectioningHelper.ExportSectionBox());
            var sections = Sections(document);
            // The sections come back one per plane, in the order of the planes.
            Assert.Equal(2, sections.Count);
            for (var i = 0; i < planes.Count; i++)
            {
                Assert.Equal(SectionState.Plane, sections[i].State);
                Assert.True(sections[i].IsLiveSectionEnabled);
                // The midpoint of a section's first two boundary points is the plane's location:
                // (1, 2, 3) m gives (1000, 2000, 3000) mm.
                var middle = sections[i].Boundary[0] + sections[i].Boundary[0].GetVectorTo(sections[i].Boundary[1]) / 2;
                AssertClose(planes[i].Location * 1000, new Point3D(middle.X, middle.Y, middle.Z));
                // A section looks against its plane's direction: the plane (0, 0, -1) has the
                // viewing direction (0, 0, 1).
                var direction = sections[i].ViewingDirection.Negate();
                AssertClose(planes[i].Direction, new Point3D(direction.X, direction.Y, direction.Z));
            }
        }

        [Fact]
        public void An_all_zero_section_box_is_not_restored_and_leaves_the_sections_in_place()
        {
            var document = Drawing.Open();
            // One plane section is put in place first.
            SectioningHelper.RestoreClippingPlanesIntoActiveView(new List<ClipPlane> { new ClipPlane { Location = new Point3D(0, 0, 1), Direction = new Point3D(0, 0, 1) } });

            // A box whose values are all zero is treated as no box.
            SectioningHelper.RestoreSectionBoxIntoActiveView(new SectionBox { Center = new Point3D(0, 0, 0), Size = new Point3D(0, 0, 0), Rotation = new Point3D(0, 0, 0) });

            // The plane section is still the only section.
            Assert.Equal(SectionState.Plane, Sections(document).Single().State);
        }

        /// <summary>
        /// Opens each section the manager holds for read, in the manager's order.
        /// </summary>
        private static List<Section> Sections(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                var manager = (SectionManager)transaction.GetObject(document.Database.SectionManagerId, OpenMode.ForRead);
                return manager.Cast<ObjectId>().Select(id => (Section)transaction.GetObject(id, OpenMode.ForRead)).ToList();
            }
        }
    }
}
