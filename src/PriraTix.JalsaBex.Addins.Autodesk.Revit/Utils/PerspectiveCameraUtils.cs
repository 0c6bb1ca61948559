using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

/// <summary>
/// The extent a perspective camera sees at its target: the width and height (feet) of the view's crop region at the distance of
/// the far clip plane.
/// </summary>
public class PerspectiveCameraUtils
{
    private readonly View3D view;
    private readonly ViewOrientation3D orientation;

    public PerspectiveCameraUtils(View3D view, ViewOrientation3D orientation)
    {
        this.view = view;
        this.orientation = orientation;
    }

    public double Width { get; private set; }

    public double Height { get; private set; }

    /// <summary>
    /// Computes <see cref="Width"/> and <see cref="Height"/> for a vertical field of view in degrees, keeping the crop box's aspect ratio.
    /// </summary>
    public void RetrieveWidthAndHeight(int fieldOfViewInDegrees)
    {
        var distance = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR)?.AsDouble() ?? 0;
        // With no usable far clip offset, the eye's distance from the origin is used instead.
        if (distance <= 0)
        {
            distance = orientation.EyePosition.GetLength();
        }

        // Half the field of view gives half the height. Example: a distance of 10 ft at 90 degrees
        // gives 2 × 10 × tan 45° = 20 ft.
        Height = 2 * distance * Math.Tan(fieldOfViewInDegrees * Math.PI / 360);
        var cropSize = view.CropBox.Max - view.CropBox.Min;
        // A crop box with zero height gives a square extent instead of a division by zero.
        Width = cropSize.Y != 0 ? Height * Math.Abs(cropSize.X / cropSize.Y) : Height;
    }
}
