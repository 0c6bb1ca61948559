/*
 * Finds the process that started this one by asking WMI for the ParentProcessId of the current
 * process.
 */
using System.Diagnostics;
using System.Management;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// The process that started the current one.
/// </summary>
public static class ParentProcessUtilities
{
    public static Process GetParentProcess()
    {
        var processId = Process.GetCurrentProcess().Id;
        using var searcher = new ManagementObjectSearcher($"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {processId}");
        // First throws if WMI returns no row, and GetProcessById throws if the parent process has
        // already exited.
        var parentId = searcher.Get().Cast<ManagementObject>().Select(p => Convert.ToInt32(p["ParentProcessId"])).First();
        return Process.GetProcessById(parentId);
    }
}
