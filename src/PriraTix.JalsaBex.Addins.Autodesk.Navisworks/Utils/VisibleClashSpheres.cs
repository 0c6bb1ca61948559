/*
 * Registry of clash sphere models appended to the document. Lookups skip entries whose model is
 * disposed but do not remove them, so a key stays until DeleteSpheres drops it. Deleting first
 * removes all matching models from the document in one call, then cleans up each sphere and its
 * entry.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public interface INavisworksVisibleClashSphere
    {
        bool Contains(string key);

        void RegisterSphere(string uniqueId, Model model, Point3D translation);

        void DeleteAllSpheres();
    }

    /// <summary>
    /// The clash spheres appended to the document, by the unique id of their clash (or, for those found in a saved
    /// document, by their file name).
    /// </summary>
    public class VisibleClashSpheres : IVisibleClashSpheres, INavisworksVisibleClashSphere
    {
        /// <summary>
        /// Spheres in a saved document are recognised by a file name ending with this name.
        /// </summary>
        private const string CLASH_PIN_POINT_FILENAME = "JalsaBex-Clash_Pin_Point.nwd";

        private readonly Dictionary<string, ModelWithFileInfo> spheres = new();

        public void RegisterSphere(string uniqueId, Model model, Point3D translation)
        {
            // Registering an id again replaces its entry without deleting the previous model.
            spheres[uniqueId] = new ModelWithFileInfo { Model = model, Filename = model.FileName, Translation = translation };
        }

        public bool Any() => GetAllKeys().Any();

        /// <summary>
        /// A disposed model counts as absent even though its entry remains.
        /// </summary>
        public bool Contains(string key) => spheres.TryGetValue(key, out var sphere) && !sphere.Model.IsDisposed;

        public IList<string> GetAllKeys() => spheres.Where(s => !s.Value.Model.IsDisposed).Select(s => s.Key).ToList();

        public IEnumerable<Model> GetAllInstances() => spheres.Values.Select(s => s.Model).Where(m => !m.IsDisposed).ToList();

        public Model GetSphereModelForClash(string key) => Contains(key) ? spheres[key].Model : null;

        /// <summary>
        /// Takes every key, disposed entries included.
        /// </summary>
        public void DeleteAllSpheres() => DeleteSpheres(spheres.Keys.ToList());

        public void DeleteSpheres(IEnumerable<string> keys)
        {
            // Keys not in the registry are ignored; the list is built before any entry is removed.
            var deleted = keys.Where(spheres.ContainsKey).Select(k => (Key: k, Sphere: spheres[k])).ToList();
            if (!deleted.Any())
            {
                return;
            }

            // All models leave the document in one call before the per-sphere cleanup.
            NavisworksHelpers.DeleteModels(deleted.Select(d => d.Sphere.Model));
            foreach (var (key, sphere) in deleted)
            {
                ClashSphereCreator.DeleteClashSphere(sphere);
                spheres.Remove(key);
            }
        }

        /// <summary>
        /// Registers the clash spheres a saved document still holds, so that hiding the spheres removes them too.
        /// </summary>
        public Task LoadSphereCacheFromSavedModel()
        {
            // Without an active document there is nothing to load.
            foreach (var model in Application.ActiveDocument?.Models.Where(m => m.FileName?.EndsWith(CLASH_PIN_POINT_FILENAME) == true).ToList() ?? new List<Model>())
            {
                // A model already registered under its clash id is not added again under its file
                // name.
                if (!spheres.Values.Any(s => s.Model == model))
                {
                    // Entries loaded this way carry no translation.
                    spheres[model.FileName] = new ModelWithFileInfo { Model = model, Filename = model.FileName };
                }
            }

            // The work is synchronous; the returned task is already complete.
            return Task.CompletedTask;
        }
    }
}
