/*
 * Keyed set of displayed clash spheres that can be queried, deleted by key and reloaded from the
 * saved model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IVisibleClashSpheres
{
    bool Any();
    bool Contains(string key);
    IList<string> GetAllKeys();
    void DeleteSpheres(IEnumerable<string> keys);
    Task LoadSphereCacheFromSavedModel();
}
