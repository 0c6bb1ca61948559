namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// Allows to give information about changes
	/// </summary>
	public interface IChange
	{
		int Id { get; set; }
		/// <summary>
		/// Old and new values are strings, whatever the type of the changed Property.
		/// </summary>
		string OldValue { get; set; }
		string NewValue { get; set; }
		string Property { get; set; }
		string Type { get; set; }
	}
}
