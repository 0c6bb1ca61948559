using Tekla.Structures.Model;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services
{
	/// <summary>
	/// The connection to the model open in the running Tekla Structures.
	/// </summary>
	internal class TeklaClient
	{
		public TeklaClient()
		{
			this.Model = new Model();
		}

		public Model Model { get; }

		public bool IsConnected
		{
			get
			{
				// Asked for on every read rather than stored, so it follows the model being
				// closed.
				return this.Model.GetConnectionStatus();
			}
		}
	}
}
