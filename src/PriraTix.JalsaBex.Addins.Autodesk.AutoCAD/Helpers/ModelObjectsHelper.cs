/*
 * Moves between live AutoCAD entities and the handle-string element lists exchanged elsewhere.
 * Preselected and hidden entities become a SelectedElementsInfo or HiddenElementsInfo holding one
 * document entry whose ids are handle values written as decimal strings.
 * GetObjectIdFromSelectedElements and GetObjectIdFromHiddenElements parse those strings back into
 * ObjectIds of the active database. ChangeObjectVisibility writes the Visible flag on such ids.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Models;
using PriraTix.JalsaBex.Addins.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
	public static class ModelObjectsHelper
	{
		public static SelectedElementsInfo GetSelectedElements()
		{
			var doc = DocumentHelper.GetActiveDocument();

			var selectedElements = FindSelectedObjectIds();

			// Returns null rather than an empty record when nothing is preselected.
			var selectedElementsInfo = selectedElements?.Any() == true ?
				new SelectedElementsInfo
				{
					SelectedElements = new List<DocumentSelectedElements>()
					{
						new DocumentSelectedElements(DocumentId.CreateFromFilename(doc.Name), "84bdae86-f771-456a-9654-6bc7dbf4f593")
						{
							// Handles are stored as decimal strings of Handle.Value, the form
							// TryExtractObjectId parses back.
							ElementsId = selectedElements
								.Select(id => id.Handle.Value.ToString())
								.ToList()
						}
					}
				} :
				null;

			return selectedElementsInfo;
		}

		/// <summary>
		/// Reads the pickfirst selection; any non-OK status, including no selection, yields an
		/// empty list.
		/// </summary>
		public static IList<ObjectId> FindSelectedObjectIds()
		{
			var result =
				DocumentHelper.GetActiveDocument().Editor.SelectImplied();

			return result.Status == PromptStatus.OK ? result.Value.GetObjectIds() : new List<ObjectId>();
		}

		public static List<ObjectId> GetObjectIdFromSelectedElements(SelectedElementsInfo selectedElements)
		{
			return TryExtractObjectId(selectedElements.SelectedElements.SelectMany(x => x.ElementsId));
		}

		public static List<ObjectId> GetObjectIdFromHiddenElements(HiddenElementsInfo hiddenElements)
		{
			return TryExtractObjectId(hiddenElements.HiddenElements.SelectMany(x => x.ElementsId));
		}

		/// <summary>
		/// Strings that aren't decimal longs, handles absent from the database and erased objects
		/// are dropped without error, so the result can be shorter than the input.
		/// </summary>
		private static List<ObjectId> TryExtractObjectId(IEnumerable<string> listOfElementsId)
		{
			var document = DocumentHelper.GetActiveDocument();

			return listOfElementsId.Select(id =>
			{
				return long.TryParse(id, out var longId) &&
					   document.Database.TryGetObjectId(new Handle(longId), out var objectId) ?
					   objectId : ObjectId.Null;
			})
			.Where(objectId => !objectId.IsNull && !objectId.IsErased)
			.ToList();
		}

		public static IEnumerable<ObjectId> GetHiddenObjects()
		{
			var e = DocumentHelper.GetActiveDocument().Editor;
			// DXF group 60 with value 1 marks an entity as invisible.
			var filter = new global::Autodesk.AutoCAD.EditorInput.SelectionFilter(new TypedValue[]
			{
				new TypedValue((int)DxfCode.Invisibility, 1)
			});

			var result =
				e.SelectAll(filter);

			return result.Status == global::Autodesk.AutoCAD.EditorInput.PromptStatus.OK ? result.Value.GetObjectIds() : new List<ObjectId>();
		}

		public static IEnumerable<ObjectId> GetHiddenElementsInLayers()
		{
			var objectIds = new List<ObjectId>();
			// Entities on off layers are added first; frozen layers are then scanned only when not
			// also off, so no layer is scanned twice.
			var visibleLayers = LayerHelper.GetSpecifiedLayers(LayerProperties.Frozen);
			var invisibleLayers = LayerHelper.GetSpecifiedLayers(LayerProperties.Off);

			foreach (var layer in invisibleLayers)
			{
				objectIds.AddRange(LayerHelper.GetEntitiesOnLayer(layer.Name));
			}

			foreach (var layer in visibleLayers)
			{
				if (!layer.IsOff)
				{
					objectIds.AddRange(LayerHelper.GetEntitiesOnLayer(layer.Name));
				}
			}

			return objectIds;
		}

		public static HiddenElementsInfo GetAllHiddenElements()
		{
			var doc = DocumentHelper.GetActiveDocument();
			var hiddenElements = new List<ObjectId>();

			// Individually invisible entities are joined with entities on off or frozen layers; an
			// entity in both groups appears twice.
			hiddenElements.AddRange(GetHiddenObjects());
			hiddenElements.AddRange(GetHiddenElementsInLayers());

			if (hiddenElements.Count > 0)
			{
				return new HiddenElementsInfo
				{
					HiddenElements = new List<DocumentHiddenElements>()
					{
						new DocumentHiddenElements(DocumentId.CreateFromFilename(doc.Name), "84bdae86-f771-456a-9654-6bc7dbf4f593")
						{
							ElementsId = hiddenElements
								.Select(id => id.Handle.Value.ToString())
								.ToList()
						}
					}
				};
			}

			return null;
		}

		/// <summary>
		/// Sets Visible on each id that opens as an Entity, under a document lock and one committed
		/// transaction, then regenerates so the change shows. The result starts true and turns
		/// false only when making objects visible and an entity still reads as not visible after
		/// the assignment.
		/// </summary>
		public static bool ChangeObjectVisibility(IEnumerable<ObjectId> listObjectIds, bool isVisible)
		{
			var areAllObjectsVisible = true;
			var doc = DocumentHelper.GetActiveDocument();

			using (var importLock = doc.LockDocument())
			{
				using (var transaction = doc.Database.TransactionManager.StartTransaction())
				{
					foreach (var id in listObjectIds)
					{
						// Ids that open as something other than an Entity are skipped by the as
						// cast.
						var entity = transaction.GetObject(id, OpenMode.ForWrite) as Entity;

						if (entity != null)
						{
							entity.Visible = isVisible;

							if (areAllObjectsVisible)
							{
								if (isVisible && !entity.Visible)
								{
									areAllObjectsVisible = false;
								}
							}
						}
					}

					transaction.Commit();
					doc.Editor.Regen();

					return areAllObjectsVisible;
				}
			}
		}
	}
}
