/*
 * Queries layer state in the active drawing and finds entities drawn on a named layer, for use by
 * the hidden-element helpers.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Models;
using System.Collections.Generic;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
	internal static class LayerHelper
	{
		/// <summary>
		/// Returns clones of the frozen layers, or of the off layers for any other value; cloning
		/// lets the records be read after the read-only transaction ends.
		/// </summary>
		public static IEnumerable<LayerTableRecord> GetSpecifiedLayers(LayerProperties layerProperties)
		{
			var database = DocumentHelper.GetActiveDocument().Database;
			using (var transaction = database.TransactionManager.StartTransaction())
			{
				var layerTable = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);

				return layerTable.Cast<ObjectId>()
					.Select(id => (LayerTableRecord)transaction.GetObject(id, OpenMode.ForRead))
					.Where(layer => layerProperties == LayerProperties.Frozen ? layer.IsFrozen : layer.IsOff)
					.Select(layer => (LayerTableRecord)layer.Clone())
					.ToList();
			}
		}

		public static IEnumerable<ObjectId> GetEntitiesOnLayer(string layerName)
		{
			var e = DocumentHelper.GetActiveDocument().Editor;
			var filter = new global::Autodesk.AutoCAD.EditorInput.SelectionFilter(new TypedValue[]
			{
				new TypedValue((int)DxfCode.LayerName, layerName)
			});

			var result =
				e.SelectAll(filter);

			// Any non-OK status, such as no entity on the layer, gives an empty list.
			return result.Status == global::Autodesk.AutoCAD.EditorInput.PromptStatus.OK ? result.Value.GetObjectIds() : new List<ObjectId>();
		}
	}
}
