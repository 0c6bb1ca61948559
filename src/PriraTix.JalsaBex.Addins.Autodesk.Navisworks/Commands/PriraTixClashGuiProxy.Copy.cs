/*
 * Supplies a clash GUI proxy that answers Navisworks file and folder prompts without asking the
 * user. The file prompt always gets one random XML path directly in the temp folder. The folder
 * prompt gets a ClashImages subfolder of a per-instance temp directory. Disposing deletes that
 * directory tree, which does not contain the XML file.
 */
using System;
using System.IO;
using Autodesk.Navisworks.Api.Interop;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class PriraTixClashGuiProxy : LcClClashGUIProxy
    {
        private readonly DirectoryInfo directoryInfo;

        public PriraTixClashGuiProxy()
        {
            this.directoryInfo = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), string.Format("JalsaBexClashExport_{0}", DateTime.Now.Ticks)));
            this.FileName = Path.Combine(Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), "xml"));
        }

        public string FileName { get; }

        public override bool PromptForFilename(string extension, string suggestedName, string filter, out string out_filename)
        {
            // Extension, suggested name and filter are ignored; returning true reports the prompt
            // as accepted.
            out_filename = this.FileName;
            return true;
        }

        public override bool PromptForFolder(string title, string startFolder, out string out_folder)
        {
            out_folder = Path.Combine(this.directoryInfo.FullName, "ClashImages");
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Deletes recursively; an IOException is swallowed so that base disposal still
                // runs.
                this.directoryInfo.Delete(true);
            }
            catch (IOException)
            {
                //do nothing.
            }

            base.Dispose(disposing);
        }
    }
}
