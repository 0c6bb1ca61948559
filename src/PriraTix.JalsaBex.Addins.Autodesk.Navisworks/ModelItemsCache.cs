/*
 * A static cache maps a unique ID to the models already searched for it and the items found in
 * them. Callers can check TryGetModelItemsByUniqueId, ask GetModelsForWhichUniqueIdIsNotCached
 * which models still need searching, then merge the new results with
 * AddModelItemsUniqueIdsToCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
  public static class ModelItemsCache
  {
    public static Dictionary<string, Tuple<HashSet<Model>, HashSet<ModelItem>>> ModelItemsMap { get; }

    static ModelItemsCache()
    {
      ModelItemsMap = new Dictionary<string, Tuple<HashSet<Model>, HashSet<ModelItem>>>();
    }

    public static bool TryGetModelItemsByUniqueId(string uniqueId,
      ICollection<Model> models,
      out List<ModelItem> modelItems)
    {
      // A hit needs every requested model to have been searched already, so an empty models
      // collection hits any existing key. Disposed items are filtered out on read.
      if (ModelItemsMap.TryGetValue(uniqueId, out var resultTuple)
        && models.All(m => resultTuple.Item1.Contains(m)))
      {
        modelItems = resultTuple.Item2.Where(item => !item.IsDisposed).ToList();
        return true;
      }

      modelItems = new List<ModelItem>();
      return false;
    }

    public static List<Model> GetModelsForWhichUniqueIdIsNotCached(string uniqueId,
      ICollection<Model> modelsToCheck)
    {
      var res = new List<Model>();
      // An unknown ID means every model still needs searching.
      if (!ModelItemsMap.TryGetValue(uniqueId, out var tuple))
        res.AddRange(modelsToCheck);
      else
        res.AddRange(modelsToCheck.Where(m => !tuple.Item1.Contains(m)));

      return res;
    }

    public static void AddModelItemsUniqueIdsToCache(string uniqueId,
      ICollection<Model> models,
      ICollection<ModelItem> relatedModelItems)
    {
      // Entries only grow. A new entry is seeded and then merged again, and the sets ignore the
      // repeated items as duplicates.
      if (!ModelItemsMap.TryGetValue(uniqueId, out var resultTuple))
      {
        resultTuple = new Tuple<HashSet<Model>, HashSet<ModelItem>>(new HashSet<Model>(models),
          new HashSet<ModelItem>(relatedModelItems));
        ModelItemsMap.Add(uniqueId, resultTuple);
      }

      var hashSetOfModels = resultTuple.Item1;
      var hashSetOfModelItems = resultTuple.Item2;

      hashSetOfModels.AddRange(models);
      hashSetOfModelItems.AddRange(relatedModelItems);
    }
  }
}
