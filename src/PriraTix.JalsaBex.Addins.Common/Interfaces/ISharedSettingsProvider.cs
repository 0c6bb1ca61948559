namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface ISharedSettingsProvider
{
    /// <summary>
    /// Stores the value in a location readable to all local software. It might be overriden by software other that jalsaBex software.
    /// </summary>
    /// <param name="value">A GUID representing </param>
    void SetLastEnvironmentUniqueId(string value);

    /// <summary>
    /// The cached value in a location readable to all local software.
    /// </summary>
    string GetLastEnvironmentUniqueId();
}
