namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// The configuration of a publish task, as the add-in that scheduled it serialized it (JSON).
    /// </summary>
    public class PublishTaskDetail
    {
        /// <summary>
        /// Each configuration is kept as the serialized string and is not parsed here.
        /// </summary>
        public string GeneralConfig { get; set; }

        public string IfcConfig { get; set; }

        public string SheetConfig { get; set; }
    }
}
