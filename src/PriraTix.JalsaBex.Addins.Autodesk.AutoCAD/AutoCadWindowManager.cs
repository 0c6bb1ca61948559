/*
 * Supplies the AutoCAD application window handle as the add-in's main window.
 */
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD
{
	using global::Autodesk.Windows;

	public class AutoCadWindowManager : WindowManagerBase
	{
		public override nint MainWindowHandle => ComponentManager.ApplicationWindow;
	}
}
