using System.IO;
using System.Reflection;

namespace JalsaBex.Common.Reflection;

public static class AssemblyExtensions
{
    /// <summary>The folder the assembly was loaded from.</summary>
    public static string GetDirectoryPath(this Assembly assembly) => Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
}
