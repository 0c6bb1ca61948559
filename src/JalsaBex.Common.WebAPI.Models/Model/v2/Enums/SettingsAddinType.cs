using System.ComponentModel;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Settings Addin type.
    /// </summary>
    public enum SettingsAddinType
    {
        /// <summary>
        /// Undefined addin type.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Revit type.
        /// </summary>
        Revit,

       /// <summary>
        /// AutoCad type.
        /// </summary>
        [Description("AutoCAD")]
        AutoCad,

       /// <summary>
        /// Tekla type.
        /// </summary>
       Tekla,

       /// <summary>
        /// Navisworks type.
        /// </summary>
       Navisworks,

       /// <summary>
       /// Takes the next value, 5, after Navisworks (4), and unlike AutoCad it has no Description.
       /// </summary>
       AutodeskInventor
    }
}
