// Stand-in for the Tekla Structures Open API's user interface (Tekla.Structures.Model.UI; not served here): the model views, their cameras and the objects' temporary visibility.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Structures.Model.UI
{
	/// <summary>
	/// A model view. The views a <see cref="ModelViewEnumerator"/> lists carry their identifier only; <see cref="Select"/> reads the rest.
	/// </summary>
	public class View
	{
		public Identifier Identifier { get; set; } = new Identifier();

		public string Name { get; set; }

		/// <summary>
		/// Saves the view in the model as a permanent view.
		/// </summary>
		public bool Insert()
		{
			ViewHandler.Add(this, true);
			return true;
		}

		/// <summary>
		/// Reads the properties of the view with this identifier; false when the model has no such view.
		/// </summary>
		public bool Select()
		{
			View stored = ViewHandler.Find(Identifier);
			if (stored == null)
			{
				return false;
			}

			Name = stored.Name;
			return true;
		}

		public bool IsVisible()
		{
			return ViewHandler.VisibleViews.Contains(Identifier.ID);
		}
	}

	/// <summary>
	/// The camera of a view: where it stands (millimetres), where it looks, and its projection.
	/// </summary>
	public class ViewCamera
	{
		public View View { get; set; }

		public Geometry3d.Point Location { get; set; } = new Geometry3d.Point();

		public Geometry3d.Vector DirectionVector { get; set; } = new Geometry3d.Vector();

		public Geometry3d.Vector UpVector { get; set; } = new Geometry3d.Vector();

		public ProjectionType Projection { get; set; }

		/// <summary>
		/// The vertical field of view in degrees, for a perspective projection.
		/// </summary>
		public double FieldOfView { get; set; }

		/// <summary>
		/// The width and height of the area the view shows (millimetres), for an orthogonal projection.
		/// </summary>
		public double Width { get; set; }

		public double Height { get; set; }
	}

	public enum ProjectionType
	{
		Orthogonal,
		Perspective
	}

	/// <summary>
	/// The views of the open model: the permanent ones saved in it, the temporary ones shown only, those shown, and the active one.
	/// </summary>
	public static class ViewHandler
	{
		private static readonly List<View> views = new List<View>();
		private static readonly HashSet<int> permanentViews = new HashSet<int>();
		private static readonly Dictionary<int, ViewCamera> cameras = new Dictionary<int, ViewCamera>();
		private static int activeView;

		internal static readonly List<int> VisibleViews = new List<int>();

		public static ModelViewEnumerator GetAllViews()
		{
			return new ModelViewEnumerator(views);
		}

		public static ModelViewEnumerator GetPermanentViews()
		{
			return new ModelViewEnumerator(views.Where(v => permanentViews.Contains(v.Identifier.ID)));
		}

		public static ModelViewEnumerator GetVisibleViews()
		{
			return new ModelViewEnumerator(VisibleViews.Select(id => views.First(v => v.Identifier.ID == id)));
		}

		public static View GetActiveView()
		{
			View active = Find(new Identifier(activeView));
			return active == null ? null : new View { Identifier = active.Identifier, Name = active.Name };
		}

		/// <summary>
		/// Shows the view and makes it the active one; a view not saved in the model is shown as a temporary view.
		/// </summary>
		public static bool ShowView(View view)
		{
			if (Find(view.Identifier) == null)
			{
				Add(view, false);
			}

			if (!VisibleViews.Contains(view.Identifier.ID))
			{
				VisibleViews.Add(view.Identifier.ID);
			}

			activeView = view.Identifier.ID;
			return true;
		}

		public static bool SetActiveView(View view)
		{
			if (!VisibleViews.Contains(view.Identifier.ID))
			{
				return false;
			}

			activeView = view.Identifier.ID;
			return true;
		}

		/// <summary>
		/// Reads the camera of <see cref="ViewCamera.View"/> into the given camera; false when that view is not shown.
		/// </summary>
		public static bool GetViewCamera(ViewCamera camera)
		{
			if (!VisibleViews.Contains(camera.View.Identifier.ID))
			{
				return false;
			}

			if (cameras.TryGetValue(camera.View.Identifier.ID, out ViewCamera stored))
			{
				camera.Location = stored.Location;
				camera.DirectionVector = stored.DirectionVector;
				camera.UpVector = stored.UpVector;
				camera.Projection = stored.Projection;
				camera.FieldOfView = stored.FieldOfView;
				camera.Width = stored.Width;
				camera.Height = stored.Height;
			}

			return true;
		}

		/// <summary>
		/// Moves the camera of <see cref="ViewCamera.View"/>; false when that view is not shown.
		/// </summary>
		public static bool SetViewCamera(ViewCamera camera)
		{
			if (!VisibleViews.Contains(camera.View.Identifier.ID))
			{
				return false;
			}

			cameras[camera.View.Identifier.ID] = camera;
			return true;
		}

		internal static View Find(Identifier identifier)
		{
			return views.FirstOrDefault(v => v.Identifier.Equals(identifier));
		}

		internal static void Add(View view, bool permanent)
		{
			if (view.Identifier.ID == 0)
			{
				view.Identifier = new Identifier(views.Count == 0 ? 1 : views.Max(v => v.Identifier.ID) + 1);
			}

			views.Add(new View { Identifier = view.Identifier, Name = view.Name });
			if (permanent)
			{
				permanentViews.Add(view.Identifier.ID);
			}
		}
	}

	/// <summary>
	/// Lists views as the model holds them, each carrying its identifier only.
	/// </summary>
	public class ModelViewEnumerator : IEnumerator
	{
		private readonly List<View> views;
		private int position = -1;

		internal ModelViewEnumerator(IEnumerable<View> views)
		{
			this.views = views.Select(v => new View { Identifier = new Identifier(v.Identifier.ID) }).ToList();
		}

		public int Count => views.Count;

		public View Current => views[position];

		object IEnumerator.Current => Current;

		public bool MoveNext()
		{
			return ++position < views.Count;
		}

		public void Reset()
		{
			position = -1;
		}
	}

	public enum TemporaryTransparency
	{
		VISIBLE,
		HIDDEN
	}

	/// <summary>
	/// How the model objects are drawn in the views for the moment, without changing the model.
	/// </summary>
	public static class ModelObjectVisualization
	{
		private static readonly Dictionary<Identifier, TemporaryTransparency> transparencies = new Dictionary<Identifier, TemporaryTransparency>();

		public static bool SetTransparencyForAll(TemporaryTransparency transparency)
		{
			transparencies.Clear();
			foreach (ModelObject modelObject in Model.Objects)
			{
				transparencies[modelObject.Identifier] = transparency;
			}

			return true;
		}

		public static bool SetTransparency(List<ModelObject> modelObjects, TemporaryTransparency transparency)
		{
			foreach (ModelObject modelObject in modelObjects)
			{
				transparencies[modelObject.Identifier] = transparency;
			}

			return true;
		}
	}
}
