namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Result of an upload API call
    /// </summary>
    public class UploadResult
    {
        /// <summary>
        /// If the File was uploaded successfully.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// If Success is false, a more specific message may specified.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
