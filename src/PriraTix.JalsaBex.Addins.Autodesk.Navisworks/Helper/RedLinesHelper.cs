/*
 * Turns redline annotations into a bulleted issue description. Only text redlines with non-blank
 * text are kept, each written as "- text" and a newline. Empty or text-free input gives an empty
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Dto.RedLines;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Helper;

public static class RedLinesHelper
{
    public static string ConvertRedLinesToIssueDescriptionString(IEnumerable<RedLineDto> redLines)
    {
        var textRedLinesOrderdByCoordinates = redLines.SelectTextRedLines().OrderRedLinesBasedOn2DCoordinates();
        var result = new StringBuilder();
        foreach (var line in textRedLinesOrderdByCoordinates)
        {
            result.Append($"- {line.Text}" + "\n");
        }
        return result.ToString();
    }

    private static IEnumerable<RedLineDto> SelectTextRedLines(this IEnumerable<RedLineDto> redLines)
    {
        return redLines.Where(x => x.Type == RedLineDto.REDLINETYPE_TEXT && !string.IsNullOrWhiteSpace(x.Text));
    }

    private static IEnumerable<RedLineDto> OrderRedLinesBasedOn2DCoordinates(this IEnumerable<RedLineDto> redLines)
    {
        // Sorts by descending Y and then by ascending X. Origins (0,5), (3,9) and (1,9) come out
        // as (1,9), (3,9), (0,5).
        return redLines.OrderByDescending(rl => rl.Origin[1])
            .ThenBy(rl => rl.Origin[0]);
    }
}
