/*
 * Builds a Version from the product version in the file version info of the assembly's file on
 * disk.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public static class ProductVersionHelper
{
    public static Version GetAssemblyVersion(this Assembly assembly) =>
        new Version(FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion);
}
