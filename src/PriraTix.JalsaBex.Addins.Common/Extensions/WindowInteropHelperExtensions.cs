/*
 * Assigns a native owner handle to a WPF window through its interop helper, as an extension
 * method.
 */
using System;
using System.Windows.Interop;

namespace PriraTix.JalsaBex.Addins.Common.Extensions
{
  public static class WindowInteropHelperExtensions
  {
    public static void SetOwner(this WindowInteropHelper source, IntPtr ownerHandle)
    {
      source.Owner = ownerHandle;
    }
  }
}
