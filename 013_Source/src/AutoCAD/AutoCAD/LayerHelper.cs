using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
	internal static class LayerHelper
	{
		public static IEnumerable<ObjectId> GetEntitiesOnLayer(string layerName)
		{
			var e = DocumentHelper.GetActiveDocument().Editor;
			var filter = new global::Autodesk.AutoCAD.EditorInput.SelectionFilter(new TypedValue[]
			{
				new TypedValue((int)DxfCode.LayerName, layerName)
			});

			var result =
				e.SelectAll(filter);

			return result.Status == global::Autodesk.AutoCAD.EditorInput.PromptStatus.OK ? result.Value.GetObjectIds() : new List<ObjectId>();
		}
	}
}
