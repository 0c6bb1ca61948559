/*
 * Supplies Revit's main application window handle to the shared window manager base.
 */
using System;
using Autodesk.Windows;
using PriraTix.JalsaBex.Addins.Common.Services;
using JalsaBex.Common.Guards;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

public class RevitWindowManager : WindowManagerBase
{
    public override IntPtr MainWindowHandle => ComponentManager.ApplicationWindow;
}
