using System.Collections.Generic;
using Tekla.Structures.Model.UI;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services
{
	internal static class ModelViewEnumeratorExtensions
	{
		/// <summary>
		/// Lists the views; with <paramref name="selectViews"/> each view's properties are read first, and the views the model no longer holds are left out.
		/// </summary>
		public static List<View> ToList(this ModelViewEnumerator views, bool selectViews)
		{
			List<View> list = new List<View>();
			while (views.MoveNext())
			{
				View view = views.Current;
				// Select reads the view's properties and fails for a view that no longer exists,
				// so such views are skipped.
				if (!selectViews || view.Select())
				{
					list.Add(view);
				}
			}
			return list;
		}
	}
}
