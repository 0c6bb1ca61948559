/*
 * Keeps one shared in-memory map from clash identifiers to Revit family instances. The map is
 * filled either one entry at a time through registration or in bulk by scanning the model and
 * reading each instance's "Telrevex Konekt Clash Guid" text parameter. Most lookups skip instances
 * whose IsValidObject is false, though FindByKey and FindAll return whatever is stored. Deletion
 * never touches the document on the caller's thread: DeleteSpheres queues HideSpheres on the
 * ExternalEventHandler, which deletes the matching elements in a transaction, drops their keys and
 * refreshes the active view.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    public class CreatedClashSpheres : IVisibleClashSpheres
    {
        /// <summary>
        /// One instance per key; writing an existing key replaces its instance rather than adding a
        /// second entry.
        /// </summary>
        private readonly Dictionary<string, FamilyInstance> clashSpheresCache =
            new();

        public static CreatedClashSpheres Instance { get; } = new();

        /// <summary>
        /// Resolved from the IoC container on every access rather than stored in a field.
        /// </summary>
        public static ExternalEventHandler ExternalEventHandler =>
            Common.Services.IocContainer.Instance.Resolve<ExternalEventHandler>();
        /// <summary>
        /// Store spheres instance in memory in singleton
        /// </summary>
        /// <param name="key"></param>
        /// <param name="instance"></param>
        public void RegisterClashSphere(string key, FamilyInstance instance)
        {
            // The indexer overwrites on a duplicate key, where Add would throw.
            clashSpheresCache[key] = instance;
        }

        /// <summary>
        /// Remove spheres from singleton
        /// </summary>
        /// <param name="key"></param>
        public void UnregisterClashSphere(string key)
        {
            // Removing a key that is not present returns false without throwing, so unknown keys
            // are ignored.
            clashSpheresCache.Remove(key);
        }

        internal void UnregisterAll()
        {
            clashSpheresCache.Clear();
        }

        public bool Any()
        {
            // Counts every entry, including ones whose instances are no longer valid.
            return clashSpheresCache.Count > 0;
        }

        /// <summary>
        /// Load spheres instance from loaded model
        /// </summary>
        public bool LoadSphereCacheFromCurrentModel(UIApplication uiApplication)
        {
            // Adds to or overwrites existing entries and never clears the map first; always
            // returns true, which is the bool awaited by LoadSphereCacheFromSavedModel.
            foreach (var clashSphere in ClashSphereVisibilityHelper.GetFamilyInstancesOfClashes(uiApplication))
            {
                // Takes the first parameter with this name; an instance without it, or with a null
                // string value, yields null and is skipped.
                var clashSphereId = clashSphere.GetParameters("Telrevex Konekt Clash Guid")
                    .FirstOrDefault()?.AsString();
                if (clashSphereId != null)
                {
                    clashSpheresCache[clashSphereId] = clashSphere;
                }
            }

            return true;
        }

        /// <summary>
        /// Find spheres instance by key rule
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal FamilyInstance? FindByKey(string key)
        {
            // Returns null for an unknown key but does not check IsValidObject, so a stale
            // instance can come back.
            return clashSpheresCache.TryGetValue(key, out var instance) ? instance : null;
        }

        /// <summary>
        /// Find spheres instance by any number of keys
        /// </summary>
        /// <param name="keys"></param>
        /// <returns>A set of valid FamilyInstance objects that corresponds to the given keys.</returns>
        internal IEnumerable<FamilyInstance> FindAll(IEnumerable<string> keys)
        {
            // Unknown keys are dropped, and ToList materialises the result so later changes to the
            // map do not alter it.
            return keys
                .Where(key => clashSpheresCache.ContainsKey(key))
                .Select(key => clashSpheresCache[key])
                .ToList();
        }

        internal List<FamilyInstance> GetAllInstances()
        {
            return clashSpheresCache.Values.Where(x => x.IsValidObject).ToList();
        }

        public bool Contains(string key)
        {
            var instance = FindByKey(key);
            // True only when the key exists and its instance is still valid.
            return instance != null & instance?.IsValidObject == true;
        }

        public IList<string> GetAllKeys()
        {
            return clashSpheresCache
                .Where(x => x.Value.IsValidObject)
                .Select(x => x.Key)
                .ToList();
        }

        public void DeleteSpheres(IEnumerable<string> keys)
        {
            // With no keys nothing is queued; keys is enumerated here and again when the queued
            // operation runs.
            if (!keys.Any())
            {
                return;
            }

            // Returns without waiting on the WaitHandle, so the spheres are still present when
            // this method returns.
            ExternalEventHandler.EnqueueOperation((uiApp) => HideSpheres(uiApp, keys));
        }

        public async Task LoadSphereCacheFromSavedModel()
        {
            // The true argument is unused by the lambda; awaiting propagates any exception thrown
            // during the scan.
            await ExternalEventHandler.EnqueueOperationAsync<bool, bool>((uiApp, _) => LoadSphereCacheFromCurrentModel(uiApp), true);
        }

        private void HideSpheres(UIApplication uiApp, IEnumerable<string> keys)
        {
            // Collects the ids first, keeping only valid instances whose key was requested, so
            // Delete receives only live elements.
            var spheres = clashSpheresCache
                .Where(x => x.Value.IsValidObject && keys.Contains(x.Key))
                .Select(kvp => kvp.Value.Id)
                .ToList();

            using (var trans = new Transaction(uiApp.ActiveUIDocument.Document))
            {
                try
                {
                    trans.Start("Hide specific clash spheres");
                    // Document changes need the open transaction started above.
                    uiApp.ActiveUIDocument.Document.Delete(spheres);
                    trans.Commit();
                }
                catch (InvalidObjectException)
                {
                }
            }

            // Every requested key is unregistered, including keys that had no valid instance to
            // delete.
            foreach (var key in keys)
            {
                UnregisterClashSphere(key);
            }

            var uiDocument = uiApp.ActiveUIDocument;
            RevitHelpers.ActivateAndRefreshView(uiDocument);
        }
    }
}
