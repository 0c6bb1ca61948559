using System.Windows;
using System.Windows.Interop;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures
{
	/// <summary>
	/// Opens the add-in's windows over the program's main window, the one showing the JalsaBex panel.
	/// </summary>
	public class TeklaWindowManager : WindowManagerBase
	{
		/// <summary>
		/// A new helper is made on every read; the handle is IntPtr.Zero until the main window's
		/// native window exists.
		/// </summary>
		public override IntPtr MainWindowHandle => new WindowInteropHelper(Application.Current.MainWindow).Handle;
	}
}
