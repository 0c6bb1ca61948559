// Stand-in for the Navisworks API's managed internals (Autodesk.Navisworks.Api.Interop; not served here): the clash report settings, the current clash issue and its highlighter, units.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Navisworks.Api.Clash;

namespace Autodesk.Navisworks.Api.Interop
{
    public enum LcNvViewPointParts { LCNVVIEW_VIEWPOINT }

    public class LcNvViewPoint
    {
        public bool HasPart(LcNvViewPointParts part) => true;
    }

    public class LcOpState
    {
        private static readonly LcOpState Instance = new LcOpState();

        public static LcOpState GetActiveInstance() => Instance;
    }

    public class LcClDisplaySettings
    {
        public bool AnimateTransitions { get; set; }
        public bool HideOther { get; set; }
        public bool DimOther { get; set; }
    }

    /// <summary>The clash detective's current test and result.</summary>
    public class LcClCurrentIssue
    {
        private static readonly LcClCurrentIssue Instance = new LcClCurrentIssue();

        public static LcClCurrentIssue GetInstance(LcOpState state) => Instance;

        public SavedItem CurrentTest { get; private set; }
        public SavedItem CurrentIssue { get; private set; }

        public void SetCurrentTest(SavedItem test) => CurrentTest = test;

        public void SetCurrentIssueFromSavedItem(SavedItem item, int index, bool a, bool b) => CurrentIssue = item;
    }

    /// <summary>Shows the current clash result: selects its items and turns the camera towards its centre.</summary>
    public class LcClClashResultHighlighter
    {
        private static readonly LcClClashResultHighlighter Instance = new LcClClashResultHighlighter();

        public static LcClClashResultHighlighter GetInstance(LcOpState state) => Instance;

        public LcClDisplaySettings DisplaySettings { get; } = new LcClDisplaySettings();

        /// <summary>
        /// Only the selection and the camera change here. DisplaySettings is never read, so
        /// HideOther, DimOther and AnimateTransitions have no effect, whereas the Navisworks
        /// highlighter applies them when it shows the result.
        /// </summary>
        public void LoadCurrentResultView()
        {
            var document = Application.ActiveDocument;
            if (!(LcClCurrentIssue.GetInstance(null).CurrentIssue is IClashResult result) || document == null)
                return;

            document.CurrentSelection.CopyFrom(result.Selection1.Concat(result.Selection2));
            var viewpoint = document.CurrentViewpoint.Value.CreateCopy();
            viewpoint.PointAt(result.Center);
            document.CurrentViewpoint.CopyFrom(viewpoint);
        }
    }

    public class LcClReportField
    {
        private readonly string name;

        internal LcClReportField(string name) { this.name = name; }

        public bool Enabled { get; private set; }

        public void GetUserNameW(out string userName) => userName = name;

        public void SetEnabled(bool enabled) => Enabled = enabled;
    }

    public class LcClStatusFlag
    {
        private readonly string name;
        private bool enabled = true;

        internal LcClStatusFlag(string name) { this.name = name; }

        public void GetUserNameW(out string userName) => userName = name;

        public bool GetEnabled() => enabled;

        public void SetEnabled(bool value) => enabled = value;
    }

    /// <summary>The clash report's fields and status flags, in the host's order.</summary>
    public static class LcClClashReport
    {
        private static readonly LcClReportField[] Fields = new[]
        {
            "Clash Name", "Distance", "Description", "Status", "Clash Point", "Grid Location", "Priority", "Resolved By", "Date Created",
            "Approved By", "Date Approved", "Assigned To", "Date Resolved", "Item ID", "Layer Name", "Item Path", "Quick Properties",
            "Item Properties", "Comments", "Image", "Clash Group", "Found By", "Simulation Events",
        }.Select(n => new LcClReportField(n)).ToArray();

        private static readonly LcClStatusFlag[] StatusFlags = Enum.GetNames(typeof(ClashResultStatus)).Select(n => new LcClStatusFlag(n)).ToArray();

        public static int NumReportFields() => Fields.Length;

        public static LcClReportField GetReportField(int index) => Fields[index];

        public static int NumStatusFlags() => StatusFlags.Length;

        public static LcClStatusFlag GetStatusFlag(int index) => StatusFlags[index];
    }

    public class LcClClashGUIProxy : IDisposable
    {
        /// <summary>
        /// The base prompts open no dialog and answer as if the user cancelled, with false and a
        /// null path, where Navisworks asks the user. A subclass that overrides them decides the
        /// answer.
        /// </summary>
        public virtual bool PromptForFilename(string extension, string suggestedName, string filter, out string out_filename)
        {
            out_filename = null;
            return false;
        }

        public virtual bool PromptForFolder(string title, string startFolder, out string out_folder)
        {
            out_folder = null;
            return false;
        }

        public virtual void ReportError(string errorMsg) { }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public static class LcOaUnit
    {
        private static readonly Dictionary<Units, (double PerMeter, string Suffix)> Factors = new Dictionary<Units, (double, string)>
        {
            [Units.Meters] = (1, "m"), [Units.Centimeters] = (100, "cm"), [Units.Millimeters] = (1000, "mm"), [Units.Feet] = (3.28084, "ft"),
            [Units.Inches] = (39.3701, "in"), [Units.Yards] = (1.09361, "yd"), [Units.Kilometers] = (0.001, "km"), [Units.Miles] = (0.000621371, "mi"),
            [Units.Micrometers] = (1000000, "µm"), [Units.Mils] = (39370.0787, "mil"),
        };

        /// <summary>Converts a length in <paramref name="units"/> to the document's units and prints it with the unit's suffix.</summary>
        public static void ConvertAndPrettyPrint(double value, Units units, out string result, bool withSuffix)
        {
            var target = Application.ActiveDocument?.Units ?? units;
            var converted = value / Factors[units].PerMeter * Factors[target].PerMeter;
            result = converted.ToString("0.###", CultureInfo.CurrentCulture) + (withSuffix ? " " + Factors[target].Suffix : "");
        }
    }
}
