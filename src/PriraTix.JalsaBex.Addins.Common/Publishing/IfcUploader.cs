/*
 * Uploads one IFC file to the current project through the API client. Depending on the upload
 * mode, the file goes up as a new 3D model or as a revision of an existing one. The file is opened
 * once, and the stream lives until the chosen upload finishes. The result pairs the file info with
 * the model id, and a missing parent model becomes a PublishException.
 */
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Publishing
{
    public class IfcUploader
    {
        private readonly JalsaBexApiClient apiClient;

        private readonly IApiContextFactory apiContextFactory;

        public IfcUploader(JalsaBexApiClient apiClient, IApiContextFactory apiContextFactory)
        {
            this.apiClient = apiClient;
            this.apiContextFactory = apiContextFactory;
        }

        public async Task<IfcUploadResult> UploadIfc(PublishableIfc publishableIfc)
        {
            IfcFileInfo ifcFileInfo = publishableIfc.IfcFileInfo;
            IfcUploadSettings uploadSettings = publishableIfc.PublishSettings;

            // Both branches are awaited inside the using block, so the stream is disposed only
            // after the upload completes.
            using (Stream ifcStream = File.OpenRead(ifcFileInfo.IfcFileFullPath))
            {
                // Any mode other than NewModel is handled as a revision upload.
                return uploadSettings.UploadMode == IfcUploadOption.NewModel
                    ? await this.UploadIfcAsync(ifcFileInfo, uploadSettings, ifcStream)
                    : await this.UploadIfcRevisionAsync(ifcFileInfo, uploadSettings, ifcStream);
            }
        }

        private async Task<IfcUploadResult> UploadIfcAsync(IfcFileInfo ifcFileInfo, IfcUploadSettings uploadSettings, Stream ifcFileStream)
        {
            var apiContext = this.apiContextFactory.CreateProjectApiContext();
            // Only the label ids go into the input model; the folder is applied by a separate call
            // after the upload.
            var model = new global::JalsaBex.Common.WebAPI.Models.Model.v2.Project3DModelInput()
            {
                LabelIds = uploadSettings.LabelIds
            };

            var projectModel = await this.apiClient.UploadIfcAsync(apiContext, ifcFileInfo.IfcFile.Name, ifcFileStream, default, model);
            // If the move fails, the model already exists and the exception propagates with no
            // result returned.
            if (uploadSettings.ModelFolderId.HasValue)
            {
                await this.apiClient.Move3DModelToFolder(apiContext, projectModel.Id, uploadSettings.ModelFolderId.Value);
            }
            return new IfcUploadResult(ifcFileInfo, projectModel.Id);
        }

        private async Task<IfcUploadResult> UploadIfcRevisionAsync(IfcFileInfo ifcFileInfo, IfcUploadSettings uploadSettings, Stream ifcFileStream)
        {
            try
            {
                var apiContext = this.apiContextFactory.CreateProjectApiContext();
                // With no parent id the throw fires before any request is sent, and that
                // PublishException is not caught by the ApiException filter below.
                await this.apiClient.UploadIfcRevisionAsync(apiContext, ifcFileInfo.IfcFile.Name, ifcFileStream, uploadSettings.ParentModelId ?? throw new PublishException("ParentModelId missing, but is required to upload an Ifc revision."), default);
                // A revision keeps its parent's id, so the result reports the parent model id.
                return new IfcUploadResult(ifcFileInfo, uploadSettings.ParentModelId.Value);
            }
            catch (ApiException ex) when (ex.Response.StatusCode == HttpStatusCode.NotFound)
            {
                // A 404 means the parent model was not found; other API errors pass through
                // unchanged.
                throw new PublishException(Resources.PublishWindow_Error_Model_Not_Found, ex);
            }
        }

    }
}
