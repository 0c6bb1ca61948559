using System.Collections.Generic;
using System.Threading.Tasks;

using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// This object does nothing and is only here to allow consumers to not check for null.
/// </summary>
public class NullVisibleClashSpheres : IVisibleClashSpheres
{
    public bool Any()
    {
        return false;
    }

    public bool Contains(string key)
    {
        return false;
    }

    public IList<string> GetAllKeys()
    {
        // A new list on every call, so callers may modify it without affecting later calls.
        return new List<string>();
    }

    public void DeleteSpheres(IEnumerable<string> keys)
    {
    }

    public static void DeleteSpheres(IList<string> keys)
    {
    }

    public Task LoadSphereCacheFromSavedModel()
    {
        return Task.CompletedTask;
    }
}
