/*
 * Holds one redline annotation: a type tag, a version, a two-element origin, its text and a
 * three-element color.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Dto.RedLines;

public class RedLineDto
{
    public static readonly string REDLINETYPE_TEXT = "RedlineText";

    public string Type { get; set; }
    public int Version { get; set; }
    public double[] Origin { get; set; } = new double[2];
    public string Text { get; set; }
    public double[] Color { get; set; } = new double[3];
}
