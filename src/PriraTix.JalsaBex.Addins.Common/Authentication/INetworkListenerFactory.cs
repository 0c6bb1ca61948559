namespace PriraTix.JalsaBex.Addins.Common.Authentication;

/// <summary>
/// Factory for creating a new <see cref="T:INetworkListener" /> interface, that listens for incoming requests.
/// </summary>
public interface INetworkListenerFactory
{
    /// <summary>
    /// Each call returns a new listener, which the caller owns and disposes.
    /// </summary>
    INetworkListener Create();
}
