// Stand-in for the Tekla Structures Open API (not served here): object identifiers and the running program's version.
using System;

namespace Tekla.Structures
{
	/// <summary>
	/// Identifies a model object or a view: by its number in the model, or by its GUID.
	/// </summary>
	public class Identifier
	{
		public Identifier()
		{
		}

		public Identifier(int id)
		{
			ID = id;
		}

		public Identifier(Guid guid)
		{
			GUID = guid;
		}

		public int ID { get; set; }

		public Guid GUID { get; set; }

		public override bool Equals(object obj)
		{
			return obj is Identifier other && other.ID == ID && other.GUID == GUID;
		}

		public override int GetHashCode()
		{
			return ID ^ GUID.GetHashCode();
		}
	}

	/// <summary>
	/// The running Tekla Structures program.
	/// </summary>
	public static class TeklaStructuresInfo
	{
		/// <summary>
		/// The version the running program reports, such as "2024.0"; the program sets it when it starts.
		/// </summary>
		public static string CurrentProgramVersion { get; set; }

		public static string GetCurrentProgramVersion()
		{
			return CurrentProgramVersion;
		}
	}
}
