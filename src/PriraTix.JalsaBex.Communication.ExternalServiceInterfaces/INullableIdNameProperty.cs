namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    /// <summary>
    /// Represents any named item like a Phase or a Zone
    /// </summary>
    public interface INullableIdNameProperty
    {        
        /// <summary>
        /// Id may be null, so a Name can stand without an Id.
        /// </summary>
        int? Id { get; set; }        
        string Name { get; set; }        
    }
}
