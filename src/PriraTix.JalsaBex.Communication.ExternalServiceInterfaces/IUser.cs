namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    /// <summary>
    /// Marker interface with no members; implementers gain nothing through it.
    /// </summary>
    public interface IUser
    {
    }
}
