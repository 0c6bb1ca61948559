// Stand-in for the Tekla Structures Open API's model (Tekla.Structures.Model; not served here): the model open in the running program and its objects.
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Structures.Model
{
	/// <summary>
	/// The connection to the model open in the running Tekla Structures.
	/// </summary>
	public class Model
	{
		/// <summary>
		/// The model the running program has open; null while no model is open. The program sets it.
		/// </summary>
		public static ModelInfo OpenModel { get; set; }

		/// <summary>
		/// The objects of the open model.
		/// </summary>
		public static List<ModelObject> Objects { get; } = new List<ModelObject>();

		public bool GetConnectionStatus()
		{
			return OpenModel != null;
		}

		public ModelInfo GetInfo()
		{
			return OpenModel ?? new ModelInfo();
		}

		/// <summary>
		/// The object of the open model with the identifier's GUID, or null.
		/// </summary>
		public ModelObject SelectModelObject(Identifier identifier)
		{
			return GetConnectionStatus() ? Objects.FirstOrDefault(o => o.Identifier.GUID == identifier.GUID) : null;
		}
	}

	public class ModelInfo
	{
		public string ModelName { get; set; }

		public string ModelPath { get; set; }
	}

	public class ModelObject
	{
		public Identifier Identifier { get; set; } = new Identifier();
	}
}
