namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Elements visibility type of element in model.
    /// </summary>
    public enum ViewInModelElementsVisibilityType
    {
        /// <summary>
        /// DoNothing.
        /// </summary>
        DoNothing = 0,

        /// <summary>
        /// ShowHideSavedElements
        /// </summary>
        ShowHideSavedElements,

        /// <summary>
        /// IsolateElements.
        /// </summary>
        IsolateElements,
        /// <summary>
        /// KeepOnlyTheSelected equals ShowHideSavedElements (1), and IsolateTheSelected equals
        /// IsolateElements (2). Each alias is the same value, not a new member.
        /// </summary>
        KeepOnlyTheSelected = ShowHideSavedElements,
        IsolateTheSelected = IsolateElements
    }
}
