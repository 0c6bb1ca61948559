/*
 * Places a clash marker model in a Navisworks document and removes the files it leaves behind.
 * ShowClashSphere copies a bundled NWD resource into a temp subfolder, appends the copy to the
 * document and moves the new model to the requested point. Every sphere created while this type is
 * loaded shares one subfolder, because SaveFolderGuid is created once per type load.
 * DeleteClashSphere removes a single copy, and CleanupAllTemporaryFiles removes the whole temp
 * root, including subfolders from earlier sessions.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using JalsaBex.Common.Reflection;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    internal class ClashSphereCreator
    {
        private const string CLASH_PIN_POINT_FILENAME = "JalsaBex-Clash_Pin_Point.nwd";
        /// <summary>
        /// Generated once per type load, so each session writes into its own subfolder under the
        /// temp root and does not overwrite copies from another session.
        /// </summary>
        private static readonly string SaveFolderGuid = Guid.NewGuid().ToString();

        private const string TEMPORARY_FOLDER_PATH = @"JalsaBex\Navisworks\ClashSpheres\";

        private readonly Document document;
        
        public ClashSphereCreator(Document document, OperationQueueManager operationQueueManager)
        {
            this.document = document;
        }
        
        public static void CleanupAllTemporaryFiles()
        {
            // Deleting the root with recursive set to true clears every session subfolder at once;
            // any failure, such as a file still in use, is ignored and the folder stays.
            var tempPath = Path.Combine(Path.GetTempPath(), TEMPORARY_FOLDER_PATH);
            try
            {
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }
            catch (Exception)
            {
                // Suppress all exceptions to prevent crash
            }
        }

        public Model ShowClashSphere(string uniqueId, Point3D point, string fileNamePrefix, string subdirectorySavePath = null)
        {

            var resourcesDirectory = Path.Combine(AssemblyExtensions.GetDirectoryPath(Assembly.GetExecutingAssembly()), "Resources");
            var clashResource = Path.Combine(resourcesDirectory, CLASH_PIN_POINT_FILENAME);
            
            // The prefix keeps copies apart within the session folder. For example, the prefix
            // "A1" gives "A1_JalsaBex-Clash_Pin_Point.nwd", and reusing "A1" overwrites that file
            // on the copy below.
            var tempItemName = $"{fileNamePrefix}_{CLASH_PIN_POINT_FILENAME}";
            var tempPath = Path.Combine(Path.GetTempPath(), TEMPORARY_FOLDER_PATH, SaveFolderGuid);
            Directory.CreateDirectory(tempPath);
            
            var tempItemPath = Path.Combine(tempPath, tempItemName);
            
            File.Copy(clashResource, tempItemPath, true);


            // The appended file becomes the last entry in document.Models, which the lookup below
            // relies on.
            document.AppendFile(tempItemPath);

            // If the last saved-viewpoint entry is a group whose display name contains the temp
            // file name, it is treated as brought in by this append and removed.
            var lastEnumeratedSavedViewpoint = global::Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.Value.Last() as GroupItem;

            if (lastEnumeratedSavedViewpoint != null && lastEnumeratedSavedViewpoint.DisplayName.Contains(tempItemName))
            {
                global::Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.Remove(lastEnumeratedSavedViewpoint);
            }

            var newModelObject = document.Models.Last();
            // Moves the just-appended model from its stored position to the given point.
            var modelTranslator = new ModelTranslation(document, newModelObject, point.ToVector3D());
            modelTranslator.ApplyTranslation();

            return newModelObject;
        }

        /// <summary>
        /// Deletes one copy and then its folder, but only once the folder is empty, so other
        /// spheres from the same session keep their files; all errors are swallowed.
        /// </summary>
        public static void DeleteClashSphere(ModelWithFileInfo modelInfo)
        {
            if (File.Exists(modelInfo.Filename))
            {
                try
                {
                    File.Delete(modelInfo.Filename);
                    var parentFolderPath = Path.GetDirectoryName(modelInfo.Filename);

                    if (parentFolderPath != null && Directory.EnumerateFileSystemEntries(parentFolderPath).Any() == false)
                    {
                        Directory.Delete(parentFolderPath);
                    }
                }
                catch (Exception)
                {
                    // Suppress all exceptions to prevent crash
                }
            }
        }
    }
}
