/*
 * Gives the document active in the AutoCAD window, which every helper here works on.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
	public static class DocumentHelper
	{
		public static Document GetActiveDocument() => Application.DocumentManager.MdiActiveDocument;
	}
}
