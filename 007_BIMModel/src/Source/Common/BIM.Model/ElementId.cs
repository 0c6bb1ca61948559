using System;

namespace JalsaBex.Common.BIMModeling
{
	/// <summary>
	/// Type of element ID, used by the model object search
	/// to answer what native and external adapter parser matches the filter criteria.
	/// </summary>
	public enum ElementIdFormat
	{
		/// <summary>
		/// JalsaBex should treat this element as any element/object in the model, since the format of the IDs is not known.
		/// </summary>
		Unknown,

		/// <summary>
		/// JalsaBex should treat the ID in Revit integer format.
		/// </summary>
		Revit,

		/// <summary>
		/// JalsaBex should only treat the ID as a short IFC guid.
		/// </summary>
		IfcShortGuid,

		/// <summary>
		/// JalsaBex should only treat the ID as an IFC long guid.
		/// </summary>
		IfcLongGuid,
	}
}
