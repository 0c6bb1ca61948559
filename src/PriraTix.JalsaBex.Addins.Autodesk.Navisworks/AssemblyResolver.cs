using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

/// <summary>
/// This class resolves all required references to start BIM Track properly after auto-reload is enabled on newer
/// Navisworks versions.
/// </summary>
public class AssemblyResolver
{
    // Local stock holding all the files in the folder where the add-in assembly is located
    private readonly string[] assembliesList;

    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyResolver"/> class.
    /// Assembly resolution logic currently only needed when running under newer Navisworks versions.
    /// Otherwise, this class can cause issues on Navisworks 2021.
    /// </summary>
    /// <param name="addinAssembly">the add-in's assembly. BIM Track's add-in assembly is located in the same folder as
    /// all the other referenced DLLs.</param>
    private AssemblyResolver(Assembly addinAssembly)
    {
        var thisAssemblyDirectory = GetAssemblyDirectory(addinAssembly);

        // Adjust file filter according to folder content
        assembliesList = Directory.GetFiles(thisAssemblyDirectory, "*.dll");

        // Intercept AppDomain.AssemblyResolve event in order to load assemblies manually
        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;

        // https://forums.autodesk.com/t5/navisworks-api/v23-2-issue-binding-to-native-dependancies-of-managed-class-library/m-p/13266719
        // The following code will load all the dependent referenced assemblies for both this assembly
        // and the main Add-In assembly to be loaded in memory. In doing so, all the native DLLs dependency
        // are also in memory.
        LoadAllReferencedAssemblies(addinAssembly);
    }

    private static string GetAssemblyDirectory(Assembly assembly)
    {
        return Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
    }

    public static void Initialize(Assembly addinAssembly)
    {
        // The instance is not stored; the AssemblyResolve subscription keeps it alive. Each call
        // subscribes another handler and rescans the folder.
        new AssemblyResolver(addinAssembly);
    }

    /// <summary>
    /// AssemblyResolve event handler. Attempts to resolve the requested assembly referenced by the local stock.
    /// </summary>
    /// <param name="sender">sender, not used</param>
    /// <param name="args">the event information holding the requested assembly name</param>
    /// <returns>the assembly or <code>null</code></returns>
    private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        var targetAssembly = args.Name.Split(',').First();
        var assemblyPath = assembliesList.FirstOrDefault(a => (Path.GetFileNameWithoutExtension(a) ?? "")
            .Equals(targetAssembly, StringComparison.OrdinalIgnoreCase));
        Assembly assembly = null;

        // Returning null lets the runtime try other handlers or fail the load as usual.
        if (assemblyPath != null)
        {
            TryLoadAssemblyFromFile(assemblyPath, targetAssembly, out assembly);
        }

        return assembly;
    }

    /// <summary>
    /// Tries loading the assembly from the provided file. 
    /// </summary>
    /// <param name="file">the assembly to load</param>
    /// <param name="assemblyName">the assembly's name</param>
    /// <param name="assembly">the assembly or <code>null</code></param>
    private static void TryLoadAssemblyFromFile(string file, string assemblyName, out Assembly assembly)
    {
        assembly = null;

        try
        {
            // The file list takes every *.dll, so native DLLs reach here. GetAssemblyName throws
            // for them, and the catch leaves the result null.
            file = new FileInfo(file).FullName;
            var assemblyNameCandidate = AssemblyName.GetAssemblyName(file);

            // The file name was matched ignoring case, but the name stored in the assembly must
            // match exactly, case included.
            if (assemblyNameCandidate.Name == assemblyName)
            {
                assembly = Assembly.LoadFile(file);
            }
        }
        catch
        {
            /* swallow */;
        }
    }

    private void LoadAllReferencedAssemblies(Assembly addinAssembly)
    {
        var referencedAssemblies = addinAssembly.GetReferencedAssemblies().ToList();

        // "PriraTix.JalsaBex.Addins.Common.Views.Controls.JalsaBexUserControl" class is located
        // in the "PriraTix.JalsaBex.Addins.Common" dll, which the addın also references.
        // This way we ensure that all the dependencies of this dll are also loaded in memory.
        referencedAssemblies.AddRange(typeof(Common.Views.Controls.JalsaBexUserControl).Assembly.GetReferencedAssemblies());

        foreach (var assemblyName in referencedAssemblies)
        {
            try
            {
                // This runs after the handler is subscribed, so references found in the add-in
                // folder resolve through it. A reference that fails to load is skipped and the
                // rest still load.
                Assembly.Load(assemblyName.FullName);
            }
            catch (Exception)
            {
            }
        }
    }
}
