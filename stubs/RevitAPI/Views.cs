// Stand-in for the Revit API's views and sheets (Autodesk.Revit.DB, RevitAPI.dll; not served here): views keep their orientation, boxes and hidden elements as plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        private ICollection<ElementId> temporaryIsolated;

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public ViewType ViewType { get; set; }

        public bool IsTemplate { get; set; }

        public bool CanBePrinted { get; set; } = true;

        public int Scale { get; set; } = 100;

        public BoundingBoxUV Outline { get; set; } = new BoundingBoxUV();

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        public bool CropBoxActive { get; set; }

        public bool CropBoxVisible { get; set; }

        public DisplayStyle DisplayStyle { get; set; }

        public ViewDiscipline Discipline { get; set; }

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;

        public bool AreAnalyticalModelCategoriesHidden { get; set; }

        public HashSet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();

        public void HideElements(ICollection<ElementId> elementIdSet) => HiddenElementIds.UnionWith(elementIdSet);

        public void UnhideElements(ICollection<ElementId> elementIdSet) => HiddenElementIds.ExceptWith(elementIdSet);

        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hide)
            {
                hiddenCategories.Add(categoryId);
            }
            else
            {
                hiddenCategories.Remove(categoryId);
            }
        }

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) => temporaryIsolated = elementIds.ToList();

        /// <summary>
        /// The mode argument is ignored, so this reports true for any mode while elements are
        /// isolated; the Revit API checks the given mode.
        /// </summary>
        public bool IsInTemporaryViewMode(TemporaryViewMode mode) => temporaryIsolated != null;

        /// <summary>
        /// Any mode ends the isolation here, since the argument is ignored.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode) => temporaryIsolated = null;

        /// <summary>Whether the element shows in this view: not hidden, its category not hidden, and isolated if the view isolates.</summary>
        public bool Shows(Element element) =>
            !HiddenElementIds.Contains(element.Id)
            && (element.Category == null || !hiddenCategories.Contains(element.Category.Id))
            && (temporaryIsolated == null || temporaryIsolated.Contains(element.Id));
    }

    public class View3D : View
    {
        private BoundingBoxXYZ sectionBox = new BoundingBoxXYZ();

        public View3D()
        {
            ViewType = ViewType.ThreeD;
        }

        public bool IsPerspective { get; set; }

        public bool IsSectionBoxActive { get; set; }

        public XYZ EyePosition { get; private set; } = XYZ.Zero;

        /// <summary>
        /// The view family type id is ignored in this stub; Revit uses it as the new view's type.
        /// </summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) => document.Add(new View3D());

        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId) => document.Add(new View3D { IsPerspective = true });

        /// <summary>The section box; it is enabled only while the view's section box is active.</summary>
        public BoundingBoxXYZ GetSectionBox() => new BoundingBoxXYZ { Min = sectionBox.Min, Max = sectionBox.Max, Transform = sectionBox.Transform, Enabled = IsSectionBoxActive };

        public void SetSectionBox(BoundingBoxXYZ boundingBox)
        {
            sectionBox = boundingBox;
            IsSectionBoxActive = true;
        }

        /// <summary>Sets the eye, up and forward directions; the view direction points back at the eye.</summary>
        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            EyePosition = newViewOrientation3D.EyePosition;
            Origin = newViewOrientation3D.EyePosition;
            UpDirection = newViewOrientation3D.UpDirection.Normalize();
            ViewDirection = newViewOrientation3D.ForwardDirection.Normalize().Negate();
            RightDirection = UpDirection.CrossProduct(ViewDirection).Normalize();
        }
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }

        public XYZ UpDirection { get; }

        public XYZ ForwardDirection { get; }
    }

    public class ViewPlan : View
    {
        public PlanViewRange ViewRange { get; set; } = new PlanViewRange();

        public PlanViewRange GetViewRange() => ViewRange;
    }

    public class PlanViewRange
    {
        public Dictionary<PlanViewPlane, ElementId> LevelIds { get; } = new Dictionary<PlanViewPlane, ElementId>();

        public Dictionary<PlanViewPlane, double> Offsets { get; } = new Dictionary<PlanViewPlane, double>();

        public ElementId GetLevelId(PlanViewPlane plane) => LevelIds.TryGetValue(plane, out var id) ? id : ElementId.InvalidElementId;

        public double GetOffset(PlanViewPlane plane) => Offsets.TryGetValue(plane, out var offset) ? offset : 0;
    }

    public class ViewSection : View
    {
    }

    public class ViewDrafting : View
    {
        /// <summary>
        /// The view family type id is ignored in this stub; Revit uses it as the new view's type.
        /// </summary>
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId) => document.Add(new ViewDrafting { ViewType = ViewType.DraftingView });
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
    }

    public class ViewSheet : View
    {
        public ViewSheet()
        {
            ViewType = ViewType.DrawingSheet;
        }

        public string SheetNumber { get; set; } = string.Empty;

        /// <summary>
        /// The title block type id is ignored, so no title block is placed, unlike Revit, which
        /// places one of that type on the new sheet.
        /// </summary>
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId) => document.Add(new ViewSheet());

        public ICollection<ElementId> GetAllViewports() =>
            Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.Id).ToList();

        public ISet<ElementId> GetAllPlacedViews() =>
            new HashSet<ElementId>(Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId));
    }

    /// <summary>A view placed on a sheet: its box (in sheet feet) around a centre.</summary>
    public class Viewport : Element
    {
        private XYZ boxCenter = XYZ.Zero;

        public ElementId SheetId { get; set; }

        public ElementId ViewId { get; set; }

        public ViewportRotation Rotation { get; set; }

        /// <summary>The box's size on the sheet.</summary>
        public XYZ BoxSize { get; set; } = XYZ.Zero;

        /// <summary>
        /// Any view is placed, with no check that it can go on the sheet; Revit throws for a view
        /// that cannot be added, such as one already on a sheet.
        /// </summary>
        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point) =>
            document.Add(new Viewport { SheetId = viewSheetId, ViewId = viewId, boxCenter = point });

        public XYZ GetBoxCenter() => boxCenter;

        public void SetBoxCenter(XYZ point) => boxCenter = point;

        public Outline GetBoxOutline() => new Outline(boxCenter - BoxSize / 2, boxCenter + BoxSize / 2);
    }

    public class ViewSet : List<View>
    {
        /// <summary>
        /// Duplicates are added and true is always returned, whereas Revit's ViewSet is a set and
        /// does not insert a view it already holds.
        /// </summary>
        public bool Insert(View item)
        {
            Add(item);
            return true;
        }

        public int Size => Count;
    }
}
