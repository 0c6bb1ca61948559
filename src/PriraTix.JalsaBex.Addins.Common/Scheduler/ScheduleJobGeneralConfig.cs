/*
 * Shape of a scheduled job's general settings as stored in JSON. A missing SchemaVersion is filled
 * in as 1 when read. The obsolete single-model fields are left out of the JSON while they hold
 * their default value. When absent, they are filled with that default, so older JSON that still
 * carries these keys maps onto them. SourceModels holds the per-model publish settings.
 */
using System;
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public class ScheduleJobGeneralConfig
    {
        /// <summary>
        /// Populate writes the version out on save and supplies 1 when the key is missing on load.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1)]
        public int SchemaVersion { get; set; }

        public string ActionApplicationAbsoluteExePath { get; set; }

        public string RevitDocumentFilePath { get; set; }

        /// <summary>
        /// IgnoreAndPopulate skips null on write and restores null when the key is missing on read.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels, but still used in the Automated tasks details.")]
        public string ModelFileName { get; set; }

        public int HubId { get; set; }

        public int ProjectId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels")]
        public int FolderId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels")]
        public int ViewId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels")]
        public string ViewUniqueId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels")]
        public int Project3DModelId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels")]
        public bool AddToRevision { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete("Moved to SourceModels")]
        public List<int> LabelIds { get; set; }

        /// <summary>
        /// Not initialized here, so it is null unless set in code or present in the JSON.
        /// </summary>
        public List<SchedulingModelPublishConfiguration> SourceModels { get; set; }

        public ScheduleJobGeneralConfig()
        {
        }
    }
}
