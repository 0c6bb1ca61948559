namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Color Attribute Property Type.
    /// </summary>
    public enum ColorAttributePropertyType
    {
        /// <summary>
        /// Priority Property type.
        /// </summary>
        Priority = 1,

        /// <summary>
        /// Zone Property type.
        /// </summary>
        Zone,

        /// <summary>
        /// Phase Property type.
        /// </summary>
        Phase,

        /// <summary>
        /// Status Property type.
        /// </summary>
        Status,

        /// <summary>
        /// Type Property type.
        /// </summary>>
        Type,

        /// <summary>
        /// Custom Property type.
        /// </summary>
        Custom
    }
}
