/*
 * Maps each known interpreter guid to a display name and back. The guids are parsed once, from
 * string constants, when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalsaBex.Common.BIMModeling
{
	/// <summary>
	/// Helper class for clients that want to manage clashes, issues etc to know which guid corresponds to which interpreter.
	/// </summary>
	public static class InterpreterGuidValues
	{
		/// <summary>
		/// Navisworks
		/// </summary>
		public static readonly Guid GenericInterpreterGuid = Guid.Parse(GenericInterpreterGuidString);
		/// <summary>
		/// The readonly field above can read this constant even though it is declared later,
		/// because constants are fixed at compile time.
		/// </summary>
		public const string GenericInterpreterGuidString = "36ddd98e-b0bb-413d-860c-6f87e852e31c";
		
		public static readonly Guid TeklaInterpreterGuid = Guid.Parse(TeklaInterpreterGuidString);
		public const string TeklaInterpreterGuidString = "3424998a-8454-4bea-9a3c-b3909f7efbc2";
		
		public static readonly Guid IfcInterpreterGuid = Guid.Parse(IfcInterpreterGuidString);
		public const string IfcInterpreterGuidString = "FBFDEE0A-20DE-4D17-947B-B91AF8673CE3";

		public static readonly Guid RevitInterpreterGuid = Guid.Parse(RevitInterpreterGuidString);
		public const string RevitInterpreterGuidString = "04029aa4-abf4-46b5-ae95-86c75f1e9504";
		
		public static readonly Guid AutoCadInterpreterGuid = Guid.Parse(AutoCadInterpreterGuidString);
		public const string AutoCadInterpreterGuidString = "84bdae86-f771-456a-9654-6bc7dbf4f593";


		/// <summary>
		/// This must come after the guid fields, since static initializers run in textual order;
		/// placed earlier, every key would be Guid.Empty and the duplicates would throw.
		/// </summary>
		private static readonly Dictionary<Guid, string> DisplayNames = new Dictionary<Guid, string>
		{
			{ IfcInterpreterGuid, "IFC" },
			{ TeklaInterpreterGuid, "Tekla" },
			{ RevitInterpreterGuid, "Revit" },
			{ AutoCadInterpreterGuid, "AutoCAD" },
			{ GenericInterpreterGuid, "Navisworks" }
		};

		public static string GetInterpreterDisplayString(Guid interpreterGuid, string fallbackValue)
		{
			// An unlisted guid returns fallbackValue unchanged.
			return DisplayNames.TryGetValue(interpreterGuid, out string displayString) ? displayString : fallbackValue;
		}

		public static Guid GetInterpreterGuidFromDisplayString(string displayString)
		{
			// Matching ignores case, so "revit" gives RevitInterpreterGuid; no match yields the
			// default pair, whose Key is Guid.Empty.
			return DisplayNames.FirstOrDefault(kvp => kvp.Value.Equals(displayString, StringComparison.InvariantCultureIgnoreCase)).Key;
		}
	}
	
}
