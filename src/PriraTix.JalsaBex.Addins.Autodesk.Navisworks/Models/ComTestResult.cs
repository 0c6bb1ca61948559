/*
 * Holds a COM-interop clash test result together with a COM clash test object.
 */
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{
	public class ComTestResult
	{
		public InwOclTestResult Result { get; set; }
		public InwOclClashTest Test { get; set; }
	}
}
