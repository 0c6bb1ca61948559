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

		/// <summary>
		/// JalsaBex should treat the ID as a Revit UniqueId, rebuilt from an IFC guid and the Revit element id that exported it.
		/// </summary>
		RevitIfc,

		/// <summary>
		/// JalsaBex should treat the ID as JalsaBex stores it: a Revit UniqueId when a Revit element id is known, otherwise an IFC long guid.
		/// </summary>
		JalsaBex,

		/// <summary>
		/// Same as <see cref="IfcLongGuid"/>: the IFC guid in its 36 character form, as JalsaBex stores IFC elements.
		/// </summary>
		Ifc = IfcLongGuid,

		/// <summary>
		/// Same as <see cref="IfcLongGuid"/>: the 36 character (normal) form of the IFC guid.
		/// </summary>
		Ifc36Normal = IfcLongGuid,

		/// <summary>
		/// Same as <see cref="IfcShortGuid"/>: the 22 character string an IFC file holds as GlobalId.
		/// </summary>
		IfcString = IfcShortGuid,

		/// <summary>
		/// Same as <see cref="IfcShortGuid"/>: the 22 character (short) form of the IFC guid.
		/// </summary>
		Ifc22Short = IfcShortGuid,

		/// <summary>
		/// Same as <see cref="RevitIfc"/>: a Revit UniqueId, rebuilt from an IFC guid and a Revit element id given in decimal.
		/// </summary>
		RevitDecimal = RevitIfc,
	}
}
