/*
 * Both overloads return only the SavedItem direct children of a clash tests root, one from the
 * document's live tests and one from a ClashTestsData copy. The GroupItem cast throws if the root
 * is not a group.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services
{
	internal static class ClashTestCollectionExtensions
	{
		public static IEnumerable<SavedItem> GetSavedTests(this DocumentClashTests documentClashTests)
		{
			return ((GroupItem) documentClashTests.Value.TestsRoot).Children.OfType<SavedItem>();
		}
		
		public static IEnumerable<SavedItem> GetSavedTests(this ClashTestsData clashTestsData)
		{
			return ((GroupItem) clashTestsData.TestsRoot).Children.OfType<SavedItem>();
		}
	}
}
