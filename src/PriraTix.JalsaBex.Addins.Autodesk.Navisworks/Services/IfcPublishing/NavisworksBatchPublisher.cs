/*
 * Exports each requested IFC on the application dispatcher, zips it, and uploads it while later
 * items are still exporting. Publish queues every item, runs an export loop and an upload loop in
 * parallel, and blocks until both finish; the export loop feeds uploadQueue and the upload loop
 * polls it. Each item ends as one IfcPublishResult in processedItems, holding either a project
 * model id or an error. Model visibility is narrowed for each export and restored after the loop,
 * even if the loop throws.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using NavisworksApp = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public class NavisworksBatchPublisher : IBatchPublisher
    {
        /// <summary>
        /// Set by each Publish call; PublishContext reads through it.
        /// </summary>
        BatchPublishRequest publishRequest;
        JalsaBexPublishContext PublishContext => publishRequest.PublishContext;
        IEnumerable<NavisworksPublishIfcSourceModel> AllSourceModels => sourceModelsProvider.GetAllSourceModels().Cast<NavisworksPublishIfcSourceModel>();

        private readonly IIfcExportWrapper ifcExportWrapper;
        private readonly IIfcConfigurationService ifcConfigurationService;
        private readonly IfcUploader ifcUploader;
        private readonly IPublishIfcSourceModelsProvider sourceModelsProvider;
        private readonly Dispatcher applicationDispatcher;
        /// <summary>
        /// Filled by Publish and drained only by the export loop; the upload loop only checks
        /// whether it still has items.
        /// </summary>
        private readonly Queue<PublishableIfc> ifcExportQueue;
        /// <summary>
        /// Concurrent because the export thread adds items while the upload loop removes them.
        /// </summary>
        private readonly ConcurrentQueue<PublishableIfc> uploadQueue;
        /// <summary>
        /// Both loops add to this list, so every Add is done under a lock on it.
        /// </summary>
        private readonly List<IfcPublishResult> processedItems;

        public NavisworksBatchPublisher(IIfcExportWrapper ifcExportWrapper, IIfcConfigurationService ifcConfigurationService, IfcUploader ifcUploader, IPublishIfcSourceModelsProvider sourceModelsProvider, Dispatcher applicationDispatcher)
        {
            this.ifcExportWrapper = ifcExportWrapper;
            this.ifcConfigurationService = ifcConfigurationService;
            this.ifcUploader = ifcUploader;
            this.sourceModelsProvider = sourceModelsProvider;
            this.applicationDispatcher = applicationDispatcher;
            ifcExportQueue = new Queue<PublishableIfc>();
            uploadQueue = new ConcurrentQueue<PublishableIfc>();
            processedItems = new List<IfcPublishResult>();
        }

        public Task<List<IfcPublishResult>> Publish(BatchPublishRequest request)
        {
            publishRequest = request;
            foreach (var publishableItem in request.IfcListToPublish)
            {
                ifcExportQueue.Enqueue(publishableItem);
            }

            // WaitAll blocks the caller until both loops end, so the returned task is already
            // complete.
            Task.WaitAll(Task.Factory.StartNew(ExportQueueProcessor), Task.Run(UploadQueueProcessor));

            return Task.FromResult(processedItems);
        }

        void ExportQueueProcessor()
        {
            try
            {
                while (ifcExportQueue.Any())
                {
                    // Peek, then Dequeue after processing, keeps the item counted here until its
                    // zip is on uploadQueue, so the upload loop cannot see both queues empty in
                    // between.
                    var publishableIfc = ifcExportQueue.Peek();
                    TryProcessIfcExport(publishableIfc);
                    ifcExportQueue.Dequeue();
                }
            }
            finally
            {
                // Runs in finally so every model is shown again even when the loop throws.
                RestoreOriginalVisibilityOfAllModels();
            }
        }

        async Task UploadQueueProcessor()
        {
            // The loop ends only once exports are done and every queued zip has been taken, and it
            // checks again every 500 ms while idle.
            while (ifcExportQueue.Any() || uploadQueue.Any())
            {
                if (!uploadQueue.TryDequeue(out var ifcToBeUploaded))
                {
                    await Task.Delay(500);
                    continue;
                }

                await ProcessIfcUpload(ifcToBeUploaded);
            }
        }

        /// <summary>
        /// A failure in export or compression becomes an error result that is logged to the context
        /// and never queued for upload.
        /// </summary>
        void TryProcessIfcExport(PublishableIfc publishableIfc)
        {
            try
            {
                var compressedFile = ExportIfc(publishableIfc.IfcFileInfo);
                // The upload item points at the new ifczip but keeps the original publish
                // settings.
                uploadQueue.Enqueue(new PublishableIfc(compressedFile, publishableIfc.PublishSettings));
            }
            catch (Exception exception)
            {
                var publishedIfc = new IfcPublishResult(publishableIfc);
                publishedIfc.SetError(exception);

                PublishContext.LogIfcExportError(publishedIfc);
                lock (processedItems) { processedItems.Add(publishedIfc); }
            }
        }

        /// <summary>
        /// Upload failures are recorded as error results but, unlike export failures, are not
        /// logged to the context.
        /// </summary>
        async Task ProcessIfcUpload(PublishableIfc publishableIfc)
        {
            try
            {
                var uploadResult = await ifcUploader.UploadIfc(publishableIfc);

                lock (processedItems) { processedItems.Add(new IfcPublishResult(publishableIfc, uploadResult.ProjectModelId)); }
            }
            catch (Exception exception)
            {
                var publishedIfc = new IfcPublishResult(publishableIfc);
                publishedIfc.SetError(exception);

                lock (processedItems) { processedItems.Add(publishedIfc); }
            }
        }

        IfcFileInfo ExportIfc(IfcFileInfo ifcFileInfo)
        {
            var navisworksSourceModel = (NavisworksPublishIfcSourceModel)ifcFileInfo.SourceModel;
            // Navisworks calls run on the application dispatcher, and activation comes first so
            // only the target model is visible during export.
            applicationDispatcher.Invoke(() => ActivateModelForExport(navisworksSourceModel));
            applicationDispatcher.Invoke(() => ifcExportWrapper.Export(ifcFileInfo, ifcConfigurationService.LoadConfiguration()));

            return CompressIfcFileToIfcZip(ifcFileInfo);
        }

        /// <summary>
        /// Hides every other source model's root item, then unhides the target's root item.
        /// </summary>
        void ActivateModelForExport(PublishIfcSourceModel modelToActivate)
        {
            var navisworksModel = (NavisworksPublishIfcSourceModel)modelToActivate;
            var document = NavisworksApp.ActiveDocument;


            // hides all models that are not the ones to be exported
            var modelsToBeHidden = AllSourceModels
                .Where(sm => !navisworksModel.Equals(sm))
                .Select(sm => sm.Model.RootItem);

            document.Models.SetHidden(modelsToBeHidden, true);


            // shows the model to be exported
            var modelItemsToBeVisible = new[] { navisworksModel.Model.RootItem };
            document.Models.SetHidden(modelItemsToBeVisible, false);
        }

        static IfcFileInfo CompressIfcFileToIfcZip(IfcFileInfo ifcFileInfo)
        {
            // For example, out\a.ifc becomes out\a.ifczip in the same folder.
            var compressedFilePath = Path.ChangeExtension(ifcFileInfo.IfcFileFullPath, "ifczip");

            using (var file = File.OpenRead(ifcFileInfo.IfcFileFullPath))
            using (var outputStream = new FileStream(compressedFilePath, FileMode.CreateNew))
            using (var archive = new ZipArchive(outputStream, ZipArchiveMode.Create))
            using (var entryStream = archive.CreateEntry(ifcFileInfo.IfcFileName).Open())
            {
                file.CopyTo(entryStream);
            }

            // The source IFC is deleted only after the usings have closed and flushed the archive.
            File.Delete(ifcFileInfo.IfcFileFullPath);

            // The result keeps the source model and export directory, with the zip as its path.
            return new IfcFileInfo(ifcFileInfo.SourceModel, ifcFileInfo.IfcExportDirectory, compressedFilePath);
        }

        void RestoreOriginalVisibilityOfAllModels()
        {
            applicationDispatcher.Invoke(() =>
            {
                var modelItemsToBeVisible = AllSourceModels.Select(sm => sm.Model.RootItem);
                NavisworksApp.ActiveDocument.Models.SetHidden(modelItemsToBeVisible, false);
            });
        }
    }
}
