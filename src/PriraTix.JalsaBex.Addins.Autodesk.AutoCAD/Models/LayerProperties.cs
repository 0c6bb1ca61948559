namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Models
{
	/// <summary>
	/// The layer states a layer can be looked up by
	/// </summary>
	public enum LayerProperties
	{
		/// <summary>
		/// LayerHelper tests IsFrozen for Frozen and IsOff for any other value.
		/// </summary>
		Frozen,
		Off
	}
}
