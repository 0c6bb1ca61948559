/*
 * Builds Arial text fonts for Navisworks overlays and measures the size text takes when drawn in
 * that font.
 */
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    internal static class TextFontHelper
    {
        public const string FONT_NAME = "Arial";

        public static TextFontInfo CreateTextFont(int pointSize, int weight) => new(
            TextFontHelper.FONT_NAME, pointSize, weight, false, false);

        /// <summary>
        /// TextRenderer.MeasureText returns an integer Size, which is widened to SizeF here.
        /// </summary>
        public static SizeF GetTextSize(string text, int pointSize)
        {
            using var font = new Font(TextFontHelper.FONT_NAME, pointSize);
            return TextRenderer.MeasureText(text, font);
        }
    }
}
