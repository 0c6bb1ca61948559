/*
 * Loads and saves the view-in-model debugger options as indented JSON, in a fixed file under the
 * roaming application data folder.
 */
using System.IO;
using Newtonsoft.Json;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Keeps the view-in-model validator's options in the user's roaming JalsaBex folder.
/// </summary>
public static class ViewInModelDebuggerFile
{
    private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PriraTix", "JalsaBex", "ViewInModelDebugger.json");

    public static ViewpointDebuggerOptions Read()
    {
        // A missing file, or a file holding JSON null, yields default options; malformed JSON
        // still throws.
        return File.Exists(FilePath)
                   ? JsonConvert.DeserializeObject<ViewpointDebuggerOptions>(File.ReadAllText(FilePath)) ?? new ViewpointDebuggerOptions()
                   : new ViewpointDebuggerOptions();
    }

    public static void Write(ViewpointDebuggerOptions options)
    {
        // Creates the PriraTix\JalsaBex folders first, because WriteAllText fails when the
        // directory does not exist.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(options, Formatting.Indented));
    }
}
