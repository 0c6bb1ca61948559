/*
 * Groups redline annotations under a shared type and version, with the list starting out empty.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Dto.RedLines;

public class RedLinesDto
{
    public string Type { get; set; }
    public int Version { get; set; }
    public List<RedLineDto> Values { get; set; } = new List<RedLineDto>();
}
