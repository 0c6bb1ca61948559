// Stand-in for iConstruct's IFC export panel (not served here): writes the visible items of the active Navisworks document as IFC 2x3 proxies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api;

namespace iConstruct.Plugin.ModelIFCExport.Integration
{
    public class iConstructModelIFCExportPanel
    {
        /// <summary>
        /// Exports with the arguments: format name, target file, project, author, organization, site, building, .icp profile, exporter id.
        /// Returns false, with the reasons in <paramref name="messages"/>, when it cannot export.
        /// </summary>
        public bool ExecuteWithMessages(ref List<string> messages, string[] args)
        {
            if (args.Length < 9)
                messages.Add("Expected 9 arguments, got " + args.Length + ".");
            else if (!File.Exists(args[7]))
                messages.Add("The profile file " + args[7] + " does not exist.");
            else if (Application.ActiveDocument == null)
                messages.Add("No document is open.");
            if (messages.Any())
                return false;

            var items = Application.ActiveDocument.Models
                .SelectMany(m => new[] { m.RootItem }.Concat(m.RootItem.Descendants))
                .Where(i => !i.AncestorsAndSelf.Any(a => a.IsHidden))
                .ToList();
            var lines = new List<string> { "ISO-10303-21;", "HEADER;", $"FILE_DESCRIPTION(('{args[0]}'),'2;1');", $"FILE_NAME('{Path.GetFileName(args[1])}','{DateTime.UtcNow:s}',('{args[3]}'),('{args[4]}'),'','','');", "FILE_SCHEMA(('IFC2X3'));", "ENDSEC;", "DATA;", $"#1=IFCPROJECT('{Guid.NewGuid():N}',$,'{args[2]}',$,$,$,$,$,$);" };
            lines.AddRange(items.Select((item, i) => $"#{i + 2}=IFCBUILDINGELEMENTPROXY('{item.InstanceGuid:N}',$,'{item.DisplayName}',$,$,$,$,$,$);"));
            lines.AddRange(new[] { "ENDSEC;", "END-ISO-10303-21;" });
            File.WriteAllLines(args[1], lines);
            return true;
        }
    }
}
