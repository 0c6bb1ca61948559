/*
 * Builds Revit documents positioned against the survey point and checks the parts an issue
 * viewpoint is made of, all in metres of shared coordinates.
 * RevitModelInformationProvider.UpdateCameraInformation writes the perspective camera, while
 * RevitHelpers reads the section box, the selected elements and the hidden elements. Open sets a
 * document's path and its project location, with an east-west offset in feet and an angle to true
 * north in radians. Wall adds an element of the walls category with a chosen category type.
 * Further tests cover a turned location, an inactive section box, hidden elements that are left
 * out, an empty selection and selection ids in an IFC model.
 */
using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalsaBex.Common.BIMModeling;
using PriraTix.JalsaBex.Addins.Autodesk.Revit;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Unity;
using Xunit;

namespace JalsaBex.Revit.Tests;

/// <summary>
/// What RevitModelInformationProvider builds a viewpoint from (its ViewpointViewModel is a WPF view model, which Mono cannot load):
/// the camera, section box, selected and hidden elements RevitHelpers reads from a view.
/// </summary>
[Collection("Add-in settings")]
public class ViewpointTests
{
    private const double Feet = 0.3048;
    /// <summary>
    /// The .rvt extension here contrasts with the .ifc path of the last test, where selected
    /// elements are saved by IFC data.
    /// </summary>
    private static readonly string Model = System.IO.Path.Combine("models", "tower.rvt");

    private static UIDocument Open(string path, out Document document, double eastWest = 0, double angle = 0)
    {
        document = new Document { PathName = path, Title = System.IO.Path.GetFileName(path) };
        // ProjectPosition takes the east-west offset, two further offsets left at zero, and the
        // angle.
        document.ActiveProjectLocation.Position = new ProjectPosition(eastWest, 0, 0, angle);
        return new UIDocument(document);
    }

    private static Element Wall(Document document, CategoryType categoryType = CategoryType.Model) =>
        document.Add(new Element { Category = new Category(BuiltInCategory.OST_Walls, "Walls", categoryType) });

    private static void AssertClose(double x, double y, double z, Point3D actual)
    {
        Assert.Equal(x, actual.X.Value, 9);
        Assert.Equal(y, actual.Y.Value, 9);
        Assert.Equal(z, actual.Z.Value, 9);
    }

    // The orthogonal camera is read after Application.DoEvents (WinForms), which Mono cannot run without a display; views to issues
    // also builds viewpoints from perspective views, whose camera is read here.
    [Fact]
    public void A_3D_view_gives_its_camera_section_box_and_selected_and_hidden_elements_in_shared_metres()
    {
        // 100 ft east, so the camera's X of 10 ft is expected at 110 ft.
        var uiDocument = Open(Model, out var document, eastWest: 100);
        var view = document.Add(new View3D { Name = "Level 1 - 3D", IsPerspective = true });
        // Eye at (10, 20, 5), up along Z, looking along Y, which gives the expected direction (0,
        // 1, 0) and up vector (0, 0, 1).
        view.SetOrientation(new ViewOrientation3D(new XYZ(10, 20, 5), XYZ.BasisZ, XYZ.BasisY));
        // The box from the origin to (10, 20, 30) has centre (5, 10, 15), expected at (105, 10,
        // 15) ft after the 100 ft shift, and size (10, 20, 30) ft.
        view.SetSectionBox(new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(10, 20, 30) });
        var selected = Wall(document);
        var hidden = Wall(document);
        // A third wall that is neither selected nor hidden, so the Single calls below show that
        // only one element of each kind is reported.
        Wall(document);
        view.HideElements(new[] { hidden.Id });
        uiDocument.ActiveView = view;
        uiDocument.Selection.SetElementIds(new[] { selected.Id });
        var uiApplication = new UIApplication(new Application()) { ActiveUIDocument = uiDocument };
        // Code that resolves UIApplication from the container gets this application and its active
        // document.
        IocContainer.Instance.RegisterInstance(uiApplication);
        var viewpoint = new IssueViewpoint();
        var pending = new ViewpointPendingUpdateData();

        // The request views to issues builds for each view.
        RevitModelInformationProvider.UpdateCameraInformation(new ModelViewInformationRequested().IncludeSnapshotAndCameraInformation(false), view, viewpoint, pending);
        var camera = viewpoint.CameraInformation;
        var sectionBox = RevitHelpers.ExportSectionBoxModel(document, view);
        var selection = RevitHelpers.ExportSelectedElementsModel(uiDocument).SelectedElements.Single();
        var hiddenElements = RevitHelpers.GetHiddenElementsInfo(document, view).HiddenElements.Single();

        Assert.Equal(CameraViewType.Perspective, camera.CameraViewType);
        AssertClose(110 * Feet, 20 * Feet, 5 * Feet, camera.Position);
        AssertClose(0, 1, 0, camera.Direction);
        AssertClose(0, 0, 1, camera.UpVector);
        // The expected field of view is 50 degrees in radians.
        Assert.Equal(50 * Math.PI / 180, camera.FOV.Value, 9);
        Assert.Equal(view.UniqueId, pending.ViewUniqueId);
        // Converting the camera's X in metres back through the project's units gives "110'", so
        // the 100 ft offset is kept.
        Assert.Equal("110'", new RevitAddinReference(uiApplication).TryConvertFromMeters(camera.Position.X));
        AssertClose(105 * Feet, 10 * Feet, 15 * Feet, sectionBox.Center);
        AssertClose(10 * Feet, 20 * Feet, 30 * Feet, sectionBox.Size);
        // The document id carries the file name taken from the model path.
        Assert.Equal("tower.rvt", selection.DocumentId.Filename);
        Assert.Equal(new[] { selected.UniqueId }, selection.ElementsId);
        Assert.Equal(new[] { hidden.UniqueId }, hiddenElements.ElementsId);
    }

    [Fact]
    public void The_section_box_centre_turns_with_the_angle_to_true_north_and_so_does_its_rotation()
    {
        // With a 90° angle the box centre (5, 10) ft turns to (-10, 5), and the 10 ft east shift
        // then moves it to (0, 5), as asserted below.
        Open(Model, out var document, eastWest: 10, angle: Math.PI / 2);
        var view = document.Add(new View3D());
        view.SetSectionBox(new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(10, 20, 30) });

        var sectionBox = RevitHelpers.ExportSectionBoxModel(document, view);

        AssertClose(0, 5 * Feet, 15 * Feet, sectionBox.Center);
        // The rotation is given in degrees, 90 about Z, while the project angle was given as π/2
        // radians.
        AssertClose(0, 0, 90, sectionBox.Rotation);
    }

    [Fact]
    public void A_view_whose_section_box_is_off_has_none()
    {
        Open(Model, out var document);
        var view = document.Add(new View3D());
        view.SetSectionBox(new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(10, 20, 30) });
        // The box stays set but is switched off, which is enough for no section box to be
        // exported.
        view.IsSectionBoxActive = false;

        Assert.Null(RevitHelpers.ExportSectionBoxModel(document, view));
    }

    [Fact]
    public void Hidden_elements_leave_out_internal_and_uncategorised_ones()
    {
        Open(Model, out var document);
        var view = document.Add(new View3D());
        var hidden = Wall(document);
        var internalElement = Wall(document, CategoryType.Internal);
        var uncategorised = document.Add(new Element());
        Wall(document);
        // The walls-category element hidden here is the only one reported; the internal-category
        // element and the element without a category are left out.
        view.HideElements(new[] { hidden.Id, internalElement.Id, uncategorised.Id });

        var hiddenElements = RevitHelpers.GetHiddenElementsInfo(document, view).HiddenElements.Single();

        Assert.Equal(new[] { hidden.UniqueId }, hiddenElements.ElementsId);
    }

    [Fact]
    public void Nothing_selected_saves_no_selection()
    {
        var uiDocument = Open(Model, out var document);
        Wall(document);

        // With an empty selection the result is null, not an empty list.
        Assert.Null(RevitHelpers.ExportSelectedElementsModel(uiDocument));
    }

    [Fact]
    public void In_an_IFC_model_selected_elements_are_saved_by_the_Revit_id_their_IFC_tag_gives_or_else_by_their_IFC_guid()
    {
        var uiDocument = Open(System.IO.Path.Combine("models", "tower.ifc"), out var document);
        var taggedGuid = "0a1b2c3d-4e5f-4a6b-8c7d-8e9fa0b1c2d3";
        var untaggedGuid = "1f2e3d4c-5b6a-4978-8695-a4b3c2d1e0f9";
        var tagged = Wall(document);
        // IFC_GUID is stored in IFC short-guid form, converted from the standard guid text.
        tagged.SetParameter(BuiltInParameter.IFC_GUID, GuidConverter.Convert(taggedGuid, ElementIdFormat.IfcShortGuid));
        // Only the tagged wall has an IFC "Tag" parameter, whose value is used in building its
        // saved id.
        tagged.Parameters.Add(new Parameter("Tag", "123456", GroupTypeId.Ifc));
        var untagged = Wall(document);
        untagged.SetParameter(BuiltInParameter.IFC_GUID, GuidConverter.Convert(untaggedGuid, ElementIdFormat.IfcShortGuid));
        uiDocument.Selection.SetElementIds(new[] { tagged.Id, untagged.Id });

        var selection = RevitHelpers.ExportSelectedElementsModel(uiDocument).SelectedElements;

        // The tagged wall's id is built by GuidConverter in RevitIfc form from its guid and its
        // tag "123456"; the untagged wall falls back to its guid in standard form, and the results
        // follow the selection order.
        Assert.Equal(new[] { GuidConverter.Convert(taggedGuid, ElementIdFormat.RevitIfc, "123456") }, selection[0].ElementsId);
        Assert.Equal(new[] { untaggedGuid }, selection[1].ElementsId);
    }
}
