using System;
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project {
    
    /// <summary>
    /// One revision of a 2D sheet. Number starts at 1, so 0 means it was never set. CreationDate is
    /// non-nullable and reads DateTime.MinValue if never assigned. FileSetIds holds plain integers,
    /// one per file set.
    /// </summary>
    public class Project2DSheetRevisionSummary {
        /// <summary>
        /// The Id of the instance.
        /// </summary>
        /// <example>1</example> 
        public int Id { get; set; }
        
        /// <summary>
        /// The Attachment info of the .par file.
        /// </summary>
        public Attachment FileInfo { get; set; }

        /// <summary>
        /// The Attachment info of the image.
        /// </summary>
        public Attachment ImageInfo { get; set; }

        /// <summary>
        /// The creation date of the Revision.
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The Author of the Revision.
        /// </summary>
        public UserSummary Author { get; set; }

        /// <summary>
        /// The Revision number inside the 2D Sheet Revision. Starting at 1, incrementing by 1.
        /// </summary>
        /// <example>1</example>
        public int Number { get; set; }
        
        /// <summary>
        /// FileSetIds the 2D Sheet Revision belongs to.
        /// </summary>
        /// <example>[{ id : 12 }]</example>
        public IEnumerable<int> FileSetIds { get; set; }
    }
}
