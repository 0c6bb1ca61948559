/*
 * A Revit failures preprocessor that records each distinct failure description, with the ids of
 * the failing elements, in WarningMessages. It deletes all warnings when asked to and always
 * returns Continue. WarningMessages keeps growing across calls on the same instance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalsaBex.Common.Guards;
using static System.Environment;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
    public class FailurePreprocessor : IFailuresPreprocessor
    {
        private readonly bool suppressAllWarnings;
        public IList<string> WarningMessages { get; }

        public FailurePreprocessor(bool suppressAllWarnings)
        {
            this.suppressAllWarnings = suppressAllWarnings;
            WarningMessages = new List<string>();
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            var failureMessages = failuresAccessor.GetFailureMessages();

            // Grouping by description text merges repeated failures into one entry. Two "Wall
            // overlaps" failures on ids 101 and 102 give "Wall overlaps", then a new line, a tab
            // and "Element Ids: 101,102". A group with no element ids gives just the description.
            var groupedFailures = failureMessages.GroupBy(f => f.GetDescriptionText());

            foreach (var group in groupedFailures)
            {
                var firstInstance = group.First();
                var message = firstInstance.GetDescriptionText();

                var elementIds = group.SelectMany(f => f.GetFailingElementIds()).ToList();

                var idsText = elementIds.Count > 0
                    ? $"{NewLine}\tElement Ids: " + string.Join(",", elementIds.Select(id => id.Value.ToString()))
                    : "";

                var fullMessage = message + idsText;
                WarningMessages.Add(fullMessage);
            }

            if (suppressAllWarnings)
            {
                failuresAccessor.DeleteAllWarnings();
            }
            return FailureProcessingResult.Continue;
        }
    }
}
