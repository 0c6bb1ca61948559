using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.Guards;
using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    public class ThreeDViewModel : DisplayNameModel
    {
        public View View { get; }
        /// <summary>
        /// True only for the display-name constructor, which never sets View.
        /// </summary>
        public bool IsNone => View == null;

        /// <summary>
        /// Note this view is not assigned to a view, it's the "view" after choosing "None"
        /// When it's in select none mode, the view is null, whenever you figure out the real view
        /// set it here.
        /// </summary>
        /// <param name="displayName"></param>
        public ThreeDViewModel(string displayName) : base(displayName) { }

        /// <summary>
        /// view must not be null: view.Name is read in the base call, before this body runs.
        /// </summary>
        public ThreeDViewModel(View view) : base(view.Name)
        {
            View = view;
        }
    }
}
