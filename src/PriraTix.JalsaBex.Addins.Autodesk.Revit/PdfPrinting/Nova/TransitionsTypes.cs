using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Values run contiguously from 0 to 13 and are explicit. New members must not shift existing
   /// numbers, because stored or passed integers rely on them. Zero defers to the reader. The plain
   /// no-effect choice is TRANSITION_TYPE_REPLACE (1), not 0. PUSH notes that its motion depends on
   /// a direction, which this enum does not carry.
   /// </summary>
   public enum TransitionsTypes
   {
	//
	// Summary:
	//     Use reader default transition setting
	TRANSITION_TYPE_VIEWERDEFAULT = 0,
	//
	// Summary:
	//     No transition, standard plain replace effect
	TRANSITION_TYPE_REPLACE = 1,
	//
	// Summary:
	//     Split in two with two lines moving in same direction
	TRANSITION_TYPE_SPLIT = 2,
	//
	// Summary:
	//     Multiple lines reveal simultaneously, e.g. multiple Venetian blind parts
	TRANSITION_TYPE_BLINDS = 3,
	//
	// Summary:
	//     A box reveals outward from the center
	TRANSITION_TYPE_BOX = 4,
	//
	// Summary:
	//     A single line reveals like a pen wiping under the surface: "revealing" or "bidirectional"
	TRANSITION_TYPE_WIPE = 5,
	//
	// Summary:
	//     The old drawing dissolves pixel by pixel to reveal the new one.
	TRANSITION_TYPE_DISSOLVE = 6,
	//
	// Summary:
	//     Similar to Dissolve, except that the movement sweeps across the page.
	TRANSITION_TYPE_GLITTER = 7,
	//
	// Summary:
	//     The new drawing flies in, linear or whatever movement, shrunk or not, new location.
	TRANSITION_TYPE_FLYIN = 8,
	//
	// Summary:
	//     The old drawing flies out of the screen linear or whatever movement, maybe shrinking.
	TRANSITION_TYPE_FLYOUT = 9,
	//
	// Summary:
	//     One drawing pushes the other with a linear movement (motion should be determined by motion/direction).
	TRANSITION_TYPE_PUSH = 10,
	//
	// Summary:
	//     The new drawing covers (a linear movement) the old one.
	TRANSITION_TYPE_COVER = 11,
	//
	// Summary:
	//     The old drawing uncovers (a linear movement) the new one.
	TRANSITION_TYPE_UNCOVER = 12,
	//
	// Summary:
	//     The old drawing is faded out as the new one is faded in. The movement sweeps across the drawing.
	TRANSITION_TYPE_FADE = 13
   }
}
