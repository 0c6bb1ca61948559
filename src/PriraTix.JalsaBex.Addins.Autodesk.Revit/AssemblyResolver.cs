/*
 * Lets the add-in find its dependency DLLs in its own folder. Construction snapshots the DLL files
 * next to the add-in assembly and hooks AppDomain.AssemblyResolve. It then eagerly loads the
 * references of the add-in assembly and of the assembly holding JalsaBexUserControl. When the
 * runtime cannot resolve a name, the handler looks for a file with that simple name and loads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

public class AssemblyResolver
{
    /// <summary>
    /// Taken once in the constructor, so DLLs placed in the folder afterwards are never considered.
    /// </summary>
    private readonly string[] assembliesList;

    private AssemblyResolver(Assembly addinAssembly)
    {
        var addinLocation = GetAssemblyDirectory(addinAssembly);

        this.assembliesList = Directory.GetFiles(addinLocation, "*.dll");
        // Subscribed before the eager loading below, so references loaded there can already fall
        // back to the folder.
        AppDomain.CurrentDomain.AssemblyResolve += this.CurrentDomainOnAssemblyResolve;

        LoadAllReferencedAssemblies(addinAssembly);
    }

    /// <summary>
    /// Returns the directory the given assembly lives in.
    /// </summary>
    private static string GetAssemblyDirectory(Assembly assembly) => Path.GetDirectoryName(assembly.Location);

    /// <summary>
    /// The instance is discarded, but the event subscription keeps it alive for the rest of the
    /// process.
    /// </summary>
    public static void Initialize(Assembly addinAssembly)
    {
        // we need to initialize the assemblyResolver in main context
        _ = new AssemblyResolver(addinAssembly);
    }

    private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        var targetAssembly = args.Name.Split(',').First();

        var locatedAssembly =
            this.assembliesList.FirstOrDefault(
                a => (Path.GetFileNameWithoutExtension(a) ?? string.Empty).Equals(targetAssembly, StringComparison.OrdinalIgnoreCase));

        Assembly assembly = null;
        // Returning null leaves the request unresolved by this handler.
        if (locatedAssembly != null)
        {
            TryLoadAssemblyFromFile(locatedAssembly, targetAssembly, out assembly);
        }

        return assembly;
    }

    private static void TryLoadAssemblyFromFile(string file, string assemblyName, out Assembly assembly)
    {
        assembly = null;
        try
        {
            file = new FileInfo(file).FullName;

            // The file name matched case-insensitively, but the assembly name must match exactly;
            // unreadable or non-assembly files throw and are swallowed, leaving null.
            if (AssemblyName.GetAssemblyName(file).Name == assemblyName)
            {
                assembly = Assembly.LoadFile(file);
            }
        }
        catch
        {
            // ignored
        }
    }

    private static void LoadAllReferencedAssemblies(Assembly addinAssembly)
    {
        var referencedAssemblies = addinAssembly.GetReferencedAssemblies().ToList();
        // Both lists are merged without removing duplicates, and every load failure is ignored.
        referencedAssemblies.AddRange(typeof(JalsaBexUserControl).Assembly.GetReferencedAssemblies());

        foreach (var referencedAssembly in referencedAssemblies)
        {
            try
            {
                Assembly.Load(referencedAssembly.FullName);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
