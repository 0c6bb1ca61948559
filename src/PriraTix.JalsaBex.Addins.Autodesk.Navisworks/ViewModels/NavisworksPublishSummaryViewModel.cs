/*
 * Builds the summary line and the validation message for a Navisworks IFC publish from the master
 * publish view model and its model mapping view models. It listens to the master for validity
 * changes and to the master's mapping collection for added and removed items, and it subscribes to
 * each added mapping and keeps it in a set. A change to a mapping's IsRevision or IsValid, or to
 * the collection, rebuilds the count text or the error text. OnInitialized builds the first
 * summary, and Dispose detaches the handlers it attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksPublishSummaryViewModel : ViewModel
    {
        /// <summary>
        /// Master publish view model whose IsValid, Error and ModelMappingViewModels drive both
        /// texts.
        /// </summary>
        private readonly NavisworksPublishIfcMasterViewModel publishIfcViewModel;
        /// <summary>
        /// Mappings seen through CollectionChanged and currently subscribed to. It starts empty, so
        /// only items added after construction are counted, and Dispose walks it to unsubscribe.
        /// </summary>
        private readonly HashSet<PublishIfcModelMappingViewModelBase> watchedIfcMappingViewModel;

        /// <summary>
        /// The "Publish x model(s)" info text
        /// </summary>
        private string publishIfcSummaryText;
        public string PublishIfcSummaryText
        {
            get => publishIfcSummaryText;
            set
            {
                if (value != publishIfcSummaryText)
                {
                    publishIfcSummaryText = value;
                    NotifyOfPropertyChange(nameof(PublishIfcSummaryText));
                }
            }
        }
        
        /// <summary>
        /// Indicates if there is at least one selected model among all providers.
        /// </summary>
        private bool hasAtLeastOneModelToPublish;
        public bool HasAtLeastOneModelToPublish
        {
            get => hasAtLeastOneModelToPublish;
            set
            {
                if (value != hasAtLeastOneModelToPublish)
                {
                    hasAtLeastOneModelToPublish = value;
                    NotifyOfPropertyChange(nameof(HasAtLeastOneModelToPublish));
                }
            }
        }

        /// <summary>
        /// Indicates the summary validation errors
        /// </summary>
        private string publishIfcValidationErrorsText;

        public string PublishIfcValidationErrorsText
        {
            get => publishIfcValidationErrorsText;
            set
            {
                if (value != publishIfcValidationErrorsText)
                {
                    publishIfcValidationErrorsText = value;
                    NotifyOfPropertyChange(nameof(PublishIfcValidationErrorsText));
                }
            }
        }

        public NavisworksPublishSummaryViewModel(NavisworksPublishIfcMasterViewModel publishIfcViewModel)
        {
            this.publishIfcViewModel = publishIfcViewModel;
            publishIfcViewModel.PropertyChanged += PublishIfcViewModel_PropertyChanged;
            
            // Subscribing to collection modification event
            publishIfcViewModel.ModelMappingViewModels.CollectionChanged += MappingViewModels_CollectionChanged;

            watchedIfcMappingViewModel = new HashSet<PublishIfcModelMappingViewModelBase>();
        }

        private void PublishIfcViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the master's validity matters here; other master property changes leave the
            // texts untouched.
            if (e.PropertyName == nameof(ViewModel.IsValid))
            {
                UpdateValidationErrorsSummary();
            }
        }

        /// <summary>
        /// Builds the first count text from the mappings seen so far; the validation text is not
        /// refreshed here.
        /// </summary>
        protected override void OnInitialized()
        {
            // Update the summaries
            UpdateSummary();
        }

        private void MappingViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Handle removed items
            if (e.OldItems != null)
            {
                // Removal runs before addition, so a Replace change that carries the same instance
                // in both lists ends up subscribed once and still in the set.
                foreach (var vm in e.OldItems.OfType<PublishIfcModelMappingViewModelBase>())
                {
                    // Unsubscribing from the item's events
                    vm.PropertyChanged -= ModelMappingViewModel_PropertyChanged;
                    watchedIfcMappingViewModel.Remove(vm);
                }
            }

            // Handle new items
            if (e.NewItems != null)
            {
                foreach (var vm in e.NewItems.OfType<PublishIfcModelMappingViewModelBase>())
                {
                    // Subscribing to the item's events
                    vm.PropertyChanged += ModelMappingViewModel_PropertyChanged;
                    watchedIfcMappingViewModel.Add(vm);
                }
            }

            // Rebuilds only the count text; the validation text is refreshed by IsValid
            // notifications, not by collection changes.
            UpdateSummary();
        }

        private void ModelMappingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Moving a mapping between new and revision changes the split counts but not the
            // total.
            if (e.PropertyName == nameof(PublishIfcModelMappingViewModelBase.IsRevision))
            {
                UpdateSummary();
            }

            if (e.PropertyName == nameof(ViewModel.IsValid))
            {
                UpdateValidationErrorsSummary();
            }
        }

        private void UpdateValidationErrorsSummary()
        {
            string validationErrorsDescription = "";

            // Mapping errors take precedence: any invalid mapping gives the generic resource
            // message, and the master's Error is used only when every mapping is valid. With no
            // invalid mapping and a valid master, the text becomes empty.
            if (watchedIfcMappingViewModel.Any(vm => !vm.IsValid))
            {
                // The property is also set here, but the final assignment writes the same string,
                // so the setter's equality check suppresses a second notification.
                validationErrorsDescription = PublishIfcValidationErrorsText = 
                    Resources.PublishSummaryViewModel_SomeModelsHaveValidationErrors;
            }
            else if (!publishIfcViewModel.IsValid)
            {
                // If no models have errors but there are validation errors in the main publish view: use them
                validationErrorsDescription = publishIfcViewModel.Error;
            }

            PublishIfcValidationErrorsText = validationErrorsDescription;
        }

        private void UpdateSummary()
        {
            // Compute the number of new & revision models
            var revisionCount = watchedIfcMappingViewModel.Count(m => m.IsRevision);
            // Every watched mapping counts as either a revision or new, so the total always equals
            // the set size; e.g. 3 mappings with 1 revision give 2 new and 1 revision.
            var newCount = watchedIfcMappingViewModel.Count - revisionCount;

            int totalCount = newCount + revisionCount;
            
            StringBuilder sb = new StringBuilder();

            // The resource format receives the total and a plural ending that PluralizationHelper
            // gives for that total.
            sb.AppendFormat(
                Resources.PublishSummaryViewModel_TotalModelsWillBePublished,
                totalCount, PluralizationHelper.GetPluralWordEnding(totalCount));

            // Write the detailed count info if there are models to publish
            if (totalCount == 0)
            {
                // With nothing to publish, the sentence ends with a period and the no-model
                // message takes the place of the breakdown.
                sb.Append(". ");
                sb.Append(Common.Properties.Resources.PublishSummaryViewModel_NoModelToPublish);
            }
            else
            {
                // Counts are written inside the breakdown only when both kinds exist. For example,
                // 2 new and 1 revision give 2 plus the plural new text, then 1 plus the revision
                // text; 2 new alone give only the plural new text in parentheses.
                bool includeQuantity = newCount > 0 && revisionCount > 0;

                List<string> parts = new List<string>();

                if (newCount > 0)
                {
                    parts.Add(BuildDetailedModelCountPart(newCount, includeQuantity,
                        Resources.PublishSummaryViewModel_AsNewModels_Singular, Resources.PublishSummaryViewModel_AsNewModels_Plural));
                }

                if (revisionCount > 0)
                    parts.Add(BuildDetailedModelCountPart(revisionCount, includeQuantity,
                        Resources.PublishSummaryViewModel_AsRevision_Part));

                // Parts are joined with commas, and the whole breakdown is wrapped in parentheses
                // and closed with a period.
                var detailedCountStr = string.Join(", ", parts);
                sb.Append($" ({detailedCountStr}).");
            }

            // Finalize summary created from info above
            PublishIfcSummaryText = sb.ToString();

            // Update flag for having at least one model to publish
            HasAtLeastOneModelToPublish = totalCount > 0;
        }

        private static string BuildDetailedModelCountPart(int count, bool prependCount, string baseTextToPluralize)
        {
            // Prefixes the count when asked, and lets PluralizationHelper.Pluralize adapt a single
            // base text to the count.
            return (prependCount ? $"{count} " : "") + PluralizationHelper.Pluralize(baseTextToPluralize, count);
        }

        private static string BuildDetailedModelCountPart(int count, bool prependCount, string baseTextSingular, string baseTextPlural)
        {
            // Chooses between separate singular and plural resource strings using
            // PluralizationHelper.IsQuantityPlural.
            return (prependCount ? $"{count} " : "") + (PluralizationHelper.IsQuantityPlural(count) ? baseTextPlural : baseTextSingular);
        }

        protected override void Dispose(bool disposing)
        {
            // Each subscribed handler holds a reference to this view model, so every watched
            // mapping and the master are detached before base disposal; this runs whatever the
            // disposing flag is.
            foreach (var mappingVM in watchedIfcMappingViewModel)
            {
                mappingVM.PropertyChanged -= ModelMappingViewModel_PropertyChanged;
            }

            publishIfcViewModel.PropertyChanged -= PublishIfcViewModel_PropertyChanged;
            publishIfcViewModel.ModelMappingViewModels.CollectionChanged -= MappingViewModels_CollectionChanged;

            base.Dispose(disposing);
        }
    }
}
