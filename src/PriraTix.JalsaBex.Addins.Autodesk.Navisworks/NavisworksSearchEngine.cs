/*
 * Resolves saved groups of element ids back to Navisworks model items in the open document.
 * FindModelItemsFromSavedCollection flattens the document's model tree and matches each saved
 * group to models by document id or by interpreter. It returns whole-model groups as root items
 * and sends the ids of the other groups through FindItemsInModel. That method takes what
 * ModelItemsCache already knows, narrows the models and ids to the uncached ones, and only then
 * scans model descendants in FindItemsByUniqueIdInModels, which writes its hits back to the cache.
 * One ProgressWithCancellation object carries progress and cancellation down the whole chain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ModelInterpreters;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.BIMModeling;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    public static class NavisworksSearchEngine
    {
        /// <summary>
        /// Find model item from the SAVED collection of elements
        /// </summary>
        public static List<ModelItem> FindModelItemsFromSavedCollection(
            Document document,
            IReadOnlyCollection<IDocumentItemsCollection> savedItemsCollection,
            ProgressWithCancellation<ReportProgress> progress)
        {
            // Empty input returns a new empty list before any progress report or model discovery.
            if (!savedItemsCollection.Any())
            {
                return new List<ModelItem>();
            }

            var result = new List<ModelItem>();
            var sw = Stopwatch.StartNew();

            progress.Report(new ReportProgress
            {
                CurrentStep = Resources.Progress_RestoreElementsVisibility_DiscoveringModels
            });
            // The flattened model list is built once and shared by the matching of every saved
            // group.
            var allDocumentModels = FindAllDescendingModels(document);
            progress.CancellationToken.ThrowIfCancellationRequested();

            // A group with an InterpreterGuid gets an interpreter built from it; otherwise null is
            // passed, which limits FindMatchingModelsInDocument to leaf models with an equal
            // document id.
            var matchingModelsForEachSavedGroup = savedItemsCollection
                .ToDictionary(x => x, x => FindMatchingModelsInDocument(allDocumentModels, x, x.InterpreterGuid != null
                    ? ModelInterpreterFactory.CreateFromGuid(x.InterpreterGuid)
                    : null, DocumentIdCompareMode.DocumentUri));

            // Models matched by whole-model groups; a model matched by several such groups is kept
            // once.
            var entiereModelsToHide = new HashSet<Model>(
                matchingModelsForEachSavedGroup
                .Where(kvp => kvp.Key.IsEntiereModelIncluded)
                .SelectMany(kvp => kvp.Value)
                .Distinct());

            // A fully included model is represented by its single root item rather than by its
            // elements.
            result.AddRange(entiereModelsToHide.Select(m => m.RootItem));

            progress.Report(new ReportProgress
            {
                CurrentStep = Resources.Progress_FindItemsInModels_SearchingInCacheStep
            });

            var matchingModelsForEachSavedGroupExceptEntireModels = matchingModelsForEachSavedGroup
                .Where(m => !m.Key.IsEntiereModelIncluded)
                .ToList();
            var modelsContainedInEntireModelsToHide = matchingModelsForEachSavedGroupExceptEntireModels
                .SelectMany(kvp => kvp.Value)
                .Distinct();

            // A model matched by a partial group that equals or sits below a fully included model
            // is dropped, since that model's root item already covers it. For example, if model A
            // is fully included and B is nested under A, B is not scanned.
            var modelsToExcludeBecauseCompletelyHidden = modelsContainedInEntireModelsToHide
                .Where(model => entiereModelsToHide.Any(hiddenModel => hiddenModel.IsAncestorOrSelfOf(model)))
                .ToList();

            // Ids from all partial groups are merged, so each id is later looked up in every
            // remaining model, not only in the models of its own group.
            var allUniqueIds = new HashSet<string>(matchingModelsForEachSavedGroupExceptEntireModels.SelectMany(x => x.Key.ElementsId));
            // When several groups match the same model, GroupBy plus First keeps the interpreter
            // built for the first such group in enumeration order.
            var interpretatorsForModelsToFindIn = matchingModelsForEachSavedGroupExceptEntireModels
                .SelectMany(x => x.Value.Select(m => new KeyValuePair<Model, IModelInterpreter>(m, CreateInterpreterForModel(m, x.Key.InterpreterGuid))))
                .Where(kvp => !modelsToExcludeBecauseCompletelyHidden.Contains(kvp.Key))
                .GroupBy(kvp => kvp.Key, kvp => kvp.Value)
                .ToDictionary(x => x.Key, x => x.First());
            if (interpretatorsForModelsToFindIn.Any())
            {
                result.AddRange(FindItemsInModel(allUniqueIds, interpretatorsForModelsToFindIn, progress));
            }
            
            sw.OutputStopwatchElapsed("", "FindModelItemsFromSavedCollection");
            // Distinct removes items that came both as root items and as found items.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Walks every root item of the document's models and collects each model reachable through
        /// model-bearing children.
        /// </summary>
        public static List<Model> FindAllDescendingModels(Document document)
        {
            var allDocumentModels = new List<Model>();
            allDocumentModels.AddRange(document.Models.RootItems.SelectMany(FindAllDescendingModelsAndSelf));
            return allDocumentModels;
        }

        /// <summary>
        /// SVF models are compared on the ids as given; all other models are compared on the ids
        /// converted to the IFC string format. Hits are grouped per id and then registered with
        /// ModelItemsCache against the full set of searched models.
        /// </summary>
        public static ICollection<ModelItem> FindItemsByUniqueIdInModels(HashSet<string> uniqueIdsToSearch, Dictionary<Model, IModelInterpreter> modelsToSearchInto, ProgressWithCancellation<ReportProgress> progress)
        {
            var sw = Stopwatch.StartNew();
            var result = new HashSet<ModelItem>();
            var localCache = new Dictionary<string, HashSet<ModelItem>>();

            // Each id is converted once up front instead of once per scanned item.
            var uniqueIdsToSearchAsIfcGuids = new HashSet<string>(uniqueIdsToSearch.Select(id =>
                GuidConverter.Convert(id, ElementIdFormat.IfcString)));
            
            var i = 0;
            foreach (var model in modelsToSearchInto.Select(kvp => kvp.Key))
            {
                i++;
                // The percentage is the share of models started, e.g. the 2nd of 4 models reports
                // 50.
                progress.Report(new ReportProgress
                {
                    CurrentStep = string.Format(Resources.Progress_FindItemsInModels_SearchingStep, uniqueIdsToSearch.Count, i, modelsToSearchInto.Count),
                    ProgressPercentage = (int)((double)i / modelsToSearchInto.Count * 100)
                });

                // This Where is lazy: the filter, including cache recording and cancellation
                // checks, only runs when AddRange below enumerates it.
                var itemsInModel = model.RootItem.Descendants
                    .WithCancellation(progress.CancellationToken)
                    .Where(modelItem => {
                        // Container items are never matched, only the items inside them.
                        if (modelItem.IsContainer())
                        {
                            return false;
                        }

                        var uniqueId = ItemUniqueIdExtractor.GetUniqueId(modelItem, true);
                        if (uniqueId == null)
                        {
                            return false;
                        }
                        var shouldBeAdded = ModelInterpreterFactory.IsModelFromSvfFile(model)
                            ? uniqueIdsToSearch.Contains(uniqueId)
                            : uniqueIdsToSearchAsIfcGuids.Contains(uniqueId);
                        if (shouldBeAdded)
                        {
                            AddModelItemToLocalCache(localCache, uniqueId, modelItem);
                        }
                        return shouldBeAdded;
                    });
                // The HashSet keeps an item once even if it is produced more than once.
                result.AddRange(itemsInModel);
            }

            // The shared cache is written only after every model has been scanned; a cancellation
            // during the loop throws before anything is stored.
            foreach (var kvp in localCache)
            {
                // Ids that found nothing never enter localCache, so nothing is registered for
                // them.
                ModelItemsCache.AddModelItemsUniqueIdsToCache(kvp.Key, modelsToSearchInto.Keys, kvp.Value);
            }
            
            sw.OutputStopwatchElapsed("", "FindItemsByUniqueIdInModels");
            return result;
        }

        /// <summary>
        /// An .ifc extension wins over the group's hint; otherwise the hint, possibly null, goes to
        /// CreateFromGuid.
        /// </summary>
        private static IModelInterpreter CreateInterpreterForModel(Model model, string interpreterGuidHint)
        {
            if (ModelInterpreterFactory.GetModelExtension(model) == ".ifc")
            {
                return ModelInterpreterFactory.GetInterpreterOrDefault<IfcInterpreter>();
            }
            return ModelInterpreterFactory.CreateFromGuid(interpreterGuidHint);
        }

        /// <summary>
        /// The set for an id is created on first sight, and an item found twice for one id is
        /// stored once.
        /// </summary>
        private static void AddModelItemToLocalCache(Dictionary<string, HashSet<ModelItem>> localCache, string uniqueId, ModelItem item)
        {
            if (!localCache.TryGetValue(uniqueId, out var modelItems))
            {
                modelItems = new HashSet<ModelItem>();
                localCache.Add(uniqueId, modelItems);
            }
            modelItems.Add(item);
        }

        /// <summary>
        /// Find all Items by elements Ids inside the <paramref name="candidateModelsToSearch"/> models
        /// </summary>
        private static IEnumerable<ModelItem> FindItemsInModel(IEnumerable<string> elementsIds,
            Dictionary<Model, IModelInterpreter> candidateModelsToSearch,
            ProgressWithCancellation<ReportProgress> progress)
        {
            var notCachedUniqueIds = new List<string>();
            var searchResultsFromCache = new List<ModelItem>();

            // Ids that ModelItemsCache can answer for the candidate models are taken from the
            // cache; the rest go on to the live search.
            foreach (var elementId in elementsIds)
            {
                if (ModelItemsCache.TryGetModelItemsByUniqueId(elementId, candidateModelsToSearch.Keys,
                    out var searchResult))
                {
                    searchResultsFromCache.AddRange(searchResult);
                }
                else
                {
                    notCachedUniqueIds.Add(elementId);
                }
            }

            // Both the model set and the id set are narrowed a second time before any scan.
            var (filteredCandiateModels, modifiedUniqueIdsToFind) =
                FilterCandidateModelsToSearchUsingCache(candidateModelsToSearch, notCachedUniqueIds);

            ICollection<ModelItem> modelItemsFromSearch = new List<ModelItem>();
            // If no id remains uncached, no model is scanned at all.
            if (modifiedUniqueIdsToFind.Any())
            {
                modelItemsFromSearch = FindItemsByUniqueIdInModels(modifiedUniqueIdsToFind, filteredCandiateModels, progress);
            }

            // Union drops items found both by the scan and in the cache.
            return modelItemsFromSearch.Union(searchResultsFromCache);
        }

        /// <summary>
        /// Starts by assuming every model can be skipped; a model is kept only if the cache reports
        /// at least one id as uncached for it, and ids cached in all models are dropped. Example:
        /// ids a and b, models M1 and M2, a uncached only in M1, b cached everywhere: only a is
        /// searched, and only in M1. Kept models are then searched for every kept id.
        /// </summary>
        private static Tuple<Dictionary<Model, IModelInterpreter>, HashSet<string>> FilterCandidateModelsToSearchUsingCache(
            Dictionary<Model, IModelInterpreter> candiateModels, ICollection<string> uniqueIdsToFind)
        {
            var modelsToExcludeFromSearch = new HashSet<Model>(candiateModels.Keys);
            var nonCachedUniqueIds = new HashSet<string>();
            foreach (var uid in uniqueIdsToFind)
            {
                var nonCachedModels = ModelItemsCache.GetModelsForWhichUniqueIdIsNotCached(uid, candiateModels.Keys);
                if (nonCachedModels.Any())
                {
                    nonCachedUniqueIds.Add(uid);
                    foreach (var nonCahedModel in nonCachedModels)
                    {
                        modelsToExcludeFromSearch.Remove(nonCahedModel);
                    }
                }
            }

            var modelsToSearchFurther = candiateModels
                .Where(kvp => !modelsToExcludeFromSearch.Contains(kvp.Key))
                .ToDictionary();
            return new Tuple<Dictionary<Model, IModelInterpreter>, HashSet<string>>(modelsToSearchFurther, nonCachedUniqueIds);
        }

        /// <summary>
        /// Recursion only follows children that carry a model, so a model below a plain item is not
        /// reached, and an item without a model yields an empty list.
        /// </summary>
        private static List<Model> FindAllDescendingModelsAndSelf(ModelItem rootItem)
        {
            var models = new List<Model>();
            if (rootItem.HasModel)
            {
                models.Add(rootItem.Model);
                foreach (var item in rootItem.Children.Where(x => x.HasModel))
                {
                    var descendantModels = FindAllDescendingModelsAndSelf(item);
                    if (descendantModels.Any())
                    {
                        models.AddRange(descendantModels);
                    }
                }
            }
            return models;
        }

        /// <summary>
        /// Matching goes in steps: document guid first, then document uri, then, for groups that
        /// are not whole-model, an interpreter-based fallback.
        /// </summary>
        private static List<Model> FindMatchingModelsInDocument(List<Model> allDocumentModels, IDocumentItemsCollection docItemsCollection, IModelInterpreter interpreter, DocumentIdCompareMode compareMode)
        {
            if (docItemsCollection.DocumentId.HasGuid) {
                var matchedModels = allDocumentModels
                    .Where(x => NavisworksHelpers.GetOrCreateModelUniqueId(x).Equals(docItemsCollection.DocumentId, DocumentIdCompareMode.DocumentGuid))
                    .ToList();
                // The uri retry runs only in DocumentUri mode, which is the mode
                // FindModelItemsFromSavedCollection always passes.
                if (!matchedModels.Any() && compareMode == DocumentIdCompareMode.DocumentUri)
                {
                    matchedModels = allDocumentModels
                        .Where(x => NavisworksHelpers.GetOrCreateModelUniqueId(x).Equals(docItemsCollection.DocumentId, compareMode))
                        .ToList();
                    // Если найдено слишком много одных и тех же документов -> сравнение не очень корректно сработало, то анигилируем его, т.к. документы одинаковые и им нельзя соответствовать уникальные группы элементов
                    if (matchedModels.Count > 1 && docItemsCollection.IsEntiereModelIncluded)
                    {
                        matchedModels = new List<Model>();
                    }
                }
                if (matchedModels.Any())
                {
                    return matchedModels;
                }
            }
            
            // A whole-model group with no id match returns no models instead of falling back to
            // interpreter matching.
            if (docItemsCollection.IsEntiereModelIncluded)
            {
                return new List<Model>();
            }
            
            if (interpreter == null)
            {
                // The cast to object selects the single-argument Equals overload rather than the
                // overload that takes a compare mode.
                return allDocumentModels
                    .Where(x => x.RootItem.IsLeafModel() && NavisworksHelpers.GetOrCreateModelUniqueId(x).Equals((object)docItemsCollection.DocumentId))
                    .ToList();
            }
            
            return allDocumentModels.Where(x =>
            {
                var modelInterpretator = ModelInterpreterFactory.CreateFromModel(x);
                // IFC models are accepted for every group that has an interpreter, whatever that
                // interpreter's Guid.
                if (modelInterpretator is IfcInterpreter)
                {
                    return true;
                }

                return modelInterpretator.Guid == interpreter.Guid;
            }).ToList();
        }
    }
}
