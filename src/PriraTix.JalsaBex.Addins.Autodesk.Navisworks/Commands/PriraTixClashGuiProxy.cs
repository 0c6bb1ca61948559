/*
 * Answers the clash GUI's file and folder prompts with fixed temporary paths and returns true
 * without asking the user. The folder path lies inside a temp directory that is created for each
 * instance and deleted on dispose.
 */
using Autodesk.Navisworks.Api.Interop;
using System;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class PriraTixClashGuiProxy : LcClClashGUIProxy
    {
        private DirectoryInfo directoryInfo;

        public PriraTixClashGuiProxy()
        {
            // Ticks make the name unique for each instance, and the directory exists from
            // construction onward.
            directoryInfo = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"JalsaBexClashExport_{DateTime.Now.Ticks}"));
            FileName = Path.Combine(Path.ChangeExtension(Path.GetTempFileName(), "xml"));
        }

        public string FileName { get; }

        public override bool PromptForFilename(string extension, string suggestedName, string filter, out string outFilename)
        {
            // The extension, suggested name and filter are ignored, and true reports that a name
            // was chosen.
            outFilename = FileName;
            return true;
        }

        public override bool PromptForFolder(string title, string startFolder, out string outFolder)
        {
            outFolder = Path.Combine(directoryInfo.FullName, "ClashImages");
            return true;
        }

        public override void ReportError(string errorMsg)
        {
            base.ReportError(errorMsg);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Deletes recursively, ClashImages included; an IOException is ignored so base
                // disposal still runs.
                directoryInfo.Delete(true);
            }
            catch (IOException)
            {
            }
            base.Dispose(disposing);
        }
    }
}
