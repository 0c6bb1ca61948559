/*
 * Checks the positions SheetCoordinateConverter gives for views placed on a sheet, in metres
 * relative to a model set 100 ft east of the survey point. Model builds the document, the "A101"
 * sheet and its 3 ft by 2 ft title block. PlacePlan adds a level, a cropped floor plan and a
 * viewport on the sheet. Model and PlacePlan are internal so PublishTests can reuse them. Each
 * test reads GetSheetInstances and compares against values worked out in feet and multiplied by
 * Feet.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;
using Xunit;

namespace JalsaBex.Revit.Tests;

/// <summary>Where a sheet's views lie in the model, as SheetCoordinateConverter gives them to the sheet publish.</summary>
public class SheetTests
{
    /// <summary>
    /// Metres per foot; every expected length is written in feet times this.
    /// </summary>
    private const double Feet = 0.3048;

    /// <summary>A model 100 ft east of the survey point, with a 3 ft x 2 ft sheet "A101" and its title block.</summary>
    internal static UIDocument Model(out Document document, out ViewSheet sheet)
    {
        document = new Document { PathName = System.IO.Path.Combine("models", "tower.rvt") };
        // 100 ft east with no angle, so each expected X is the model X plus 100 ft.
        document.ActiveProjectLocation.Position = new ProjectPosition(100, 0, 0, 0);
        sheet = document.Add(new ViewSheet { Name = "Plans", SheetNumber = "A101" });
        var titleBlock = document.Add(new FamilyInstance
        {
            Category = new Category(BuiltInCategory.OST_TitleBlocks, "Title Blocks"),
            BoundingBox = new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(3, 2, 0) },
        });
        // The title block carries the sheet's number, and its width and height give the sheet size
        // of 3 ft by 2 ft with centre (1.5, 1).
        titleBlock.SetParameter(BuiltInParameter.SHEET_NUMBER, "A101");
        titleBlock.SetParameter(BuiltInParameter.SHEET_WIDTH, 3.0);
        titleBlock.SetParameter(BuiltInParameter.SHEET_HEIGHT, 2.0);
        return new UIDocument(document);
    }

    /// <summary>A 1:100 floor plan cropped to 100 ft x 60 ft, cut 8 ft above a level at 10 ft, placed on the sheet at the given point.</summary>
    internal static Viewport PlacePlan(Document document, ViewSheet sheet, XYZ center, string name = "Level 1", XYZ boxSize = null)
    {
        // The level sits at 10 ft; the view range below measures from it.
        var level = document.Add(new Level { ProjectElevation = 10 });
        var plan = document.Add(new ViewPlan { Name = name, ViewType = ViewType.FloorPlan, CropBox = new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(100, 60, 0) } });
        plan.ViewRange.LevelIds[PlanViewPlane.TopClipPlane] = level.Id;
        plan.ViewRange.LevelIds[PlanViewPlane.ViewDepthPlane] = level.Id;
        // The top clip lies 8 ft above the level, at 10 + 8 = 18 ft, and the view depth lies at
        // the level, at 10 ft.
        plan.ViewRange.Offsets[PlanViewPlane.TopClipPlane] = 8;
        var viewport = Viewport.Create(document, sheet.Id, plan.Id, center);
        // By default a 1 ft by 0.6 ft box on the sheet shows the 100 ft by 60 ft crop, a 1:100
        // scale.
        viewport.BoxSize = boxSize ?? new XYZ(1, 0.6, 0);
        return viewport;
    }

    private static void AssertClose(double x, double y, double z, JalsaBex.Common.WebAPI.Models.Model.v2.Point3D actual)
    {
        // Compares each coordinate to 9 decimal places.
        Assert.Equal(x, actual.X.Value, 9);
        Assert.Equal(y, actual.Y.Value, 9);
        Assert.Equal(z, actual.Z.Value, 9);
    }

    [Fact]
    public void A_plan_on_a_sheet_gives_the_model_point_under_the_sheet_centre_its_scale_and_cut_range()
    {
        var uiDocument = Model(out var document, out var sheet);
        var viewport = PlacePlan(document, sheet, new XYZ(2, 1, 0));

        var instance = new SheetCoordinateConverter(uiDocument, sheet).GetSheetInstances().Single();

        var plan = (View)document.GetElement(viewport.ViewId);
        Assert.Equal(plan.UniqueId, instance.ViewUniqueId);
        Assert.Equal("Level 1", instance.ViewName);
        Assert.True(instance.IsDefault);
        Assert.False(instance.IsClippingPlaneInverted);
        // Expected as the 3 ft sheet width times 100, in metres: 300 ft, or 91.44 m.
        Assert.Equal(3 * Feet * 100, instance.Scale, 9);
        // The viewport centre (2, 1) lies 0.5 ft right of the sheet centre (1.5, 1), so at 1:100
        // the sheet centre falls 50 ft left of the crop centre: X = 50 + 100 - 50 = 100 ft, Y = 30
        // ft, and Z is the 18 ft cut height.
        AssertClose(100 * Feet, 30 * Feet, 18 * Feet, instance.Position);
        AssertClose(-Math.PI / 2, 0, 0, instance.Rotation);
        // The box spans from the 10 ft view depth up to the 18 ft top clip, so its centre Z is 14
        // ft and its height 8 ft; its centre X is 50 + 100 = 150 ft.
        AssertClose(150 * Feet, 30 * Feet, 14 * Feet, instance.CropBoxCenter);
        AssertClose(100 * Feet, 60 * Feet, 8 * Feet, instance.CropBoxSize);
        // The conversion must not leave any UI view open.
        Assert.Empty(uiDocument.GetOpenUIViews());
    }

    [Fact]
    public void A_plan_whose_view_range_has_an_unlimited_top_lies_on_the_top_of_its_box()
    {
        var uiDocument = Model(out var document, out var sheet);
        var viewport = PlacePlan(document, sheet, new XYZ(2, 1, 0));
        var viewRange = ((ViewPlan)document.GetElement(viewport.ViewId)).ViewRange;
        viewRange.LevelIds.Remove(PlanViewPlane.TopClipPlane);
        // Once the top has no level, its 30 ft offset is the expected Z of the position.
        viewRange.Offsets[PlanViewPlane.TopClipPlane] = 30; // with no level, an elevation

        var instance = new SheetCoordinateConverter(uiDocument, sheet).GetSheetInstances().Single();

        AssertClose(100 * Feet, 30 * Feet, 30 * Feet, instance.Position);
        // The box runs from 10 ft to 30 ft, so centre 20 + half-size 10 = 30 ft: the position lies
        // on its top.
        Assert.Equal(instance.CropBoxCenter.Z.Value + instance.CropBoxSize.Z.Value / 2, instance.Position.Z.Value, 9);
    }

    [Fact]
    public void The_biggest_viewport_is_the_default_and_rotated_or_unsupported_views_are_left_out()
    {
        var uiDocument = Model(out var document, out var sheet);
        // On the sheet, "Small" covers 0.25 sq ft and "Big" 1.5 sq ft, so "Big" is the default
        // even though "Small" is listed first.
        PlacePlan(document, sheet, new XYZ(1, 1, 0), "Small", new XYZ(0.5, 0.5, 0));
        PlacePlan(document, sheet, new XYZ(2, 1, 0), "Big", new XYZ(1.5, 1, 0));
        // The default box gives "Turned" 0.6 sq ft, but its rotated viewport is left out whatever
        // its size.
        PlacePlan(document, sheet, new XYZ(2, 1.5, 0), "Turned").Rotation = ViewportRotation.Clockwise;
        var drafting = document.Add(new ViewDrafting { ViewType = ViewType.DraftingView });
        // A drafting view is the unsupported kind here and must not produce an instance.
        Viewport.Create(document, sheet.Id, drafting.Id, new XYZ(0.5, 0.5, 0));
        var converter = new SheetCoordinateConverter(uiDocument, sheet);

        var instances = converter.GetSheetInstances();

        // The kept instances follow the order in which the viewports were placed.
        Assert.Equal(new[] { "Small", "Big" }, instances.Select(i => i.ViewName));
        Assert.Equal(new[] { false, true }, instances.Select(i => i.IsDefault));
        // HasViewportRotation reports that a rotated viewport was on the sheet even though it was
        // left out.
        Assert.True(converter.HasViewportRotation);
    }

    [Fact]
    public void A_section_on_a_sheet_gives_the_point_of_its_cut_plane_and_its_box_beyond_it()
    {
        var uiDocument = Model(out var document, out var sheet);
        var section = document.Add(new ViewSection
        {
            Name = "North section", ViewType = ViewType.Section, CropBoxActive = true, Origin = new XYZ(50, 10, 0),
            RightDirection = XYZ.BasisX, UpDirection = XYZ.BasisZ, ViewDirection = new XYZ(0, -1, 0),
            CropBox = new BoundingBoxXYZ
            {
                Min = new XYZ(-50, 0, -20), Max = new XYZ(50, 30, 0),
                Transform = new Transform(Transform.Identity) { BasisX = XYZ.BasisX, BasisY = XYZ.BasisZ, BasisZ = new XYZ(0, -1, 0), Origin = new XYZ(50, 10, 0) },
            },
        });
        // Turns on the far clipping parameter, set to 1, on the section.
        section.SetParameter(BuiltInParameter.VIEWER_BOUND_FAR_CLIPPING, 1);
        // A 1 ft by 0.3 ft box for the 100 ft by 30 ft crop is again 1:100, centred on the sheet
        // centre (1.5, 1).
        Viewport.Create(document, sheet.Id, section.Id, new XYZ(1.5, 1, 0)).BoxSize = new XYZ(1, 0.3, 0);

        var instance = new SheetCoordinateConverter(uiDocument, sheet).GetSheetInstances().Single();

        // The viewport sits on the sheet centre, so the position is the crop centre on the cut
        // plane: X = 50 + 100 = 150 ft, Y = 10 ft at the origin, Z = 15 ft halfway up 0 to 30.
        AssertClose(150 * Feet, 10 * Feet, 15 * Feet, instance.Position);
        AssertClose(0, 0, 0, instance.Rotation);
        // The box centre Y is halfway through world Y 10 to 30, at 20 ft.
        AssertClose(150 * Feet, 20 * Feet, 15 * Feet, instance.CropBoxCenter);
        AssertClose(20 * Feet, 100 * Feet, 30 * Feet, instance.CropBoxSize);
        // The size puts the 20 ft depth first and the 100 ft width second, together with a
        // rotation of -90 about Z.
        AssertClose(0, 0, -90, instance.CropBoxRotation);
    }
}
