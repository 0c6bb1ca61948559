using System;
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project {
    
    /// <summary>
    /// Sheet listing entry. FolderId is nullable, so null is a separate value from folder 0.
    /// FileSets holds ids only. ActiveVersionDate is non-nullable and reads DateTime.MinValue when
    /// unset.
    /// </summary>
    public class Project2DSheetSummary {
        /// <summary>
        /// The Id of the 2D Sheet.
        /// </summary>
        /// <example>1</example> 
        public int Id { get; set; }
        
        /// <summary>
        /// The name of the 2D Sheet.
        /// </summary>
        /// <example>The name</example>
        public string Name { get; set; }

        /// <summary>
        /// The UniqueId of the 2D Sheet.
        /// </summary>
        /// <example>2188db33-1110-41f9-b2d6-f88af49aac5a</example> 
        public string UniqueId { get; set; }
        /// <summary>
        /// The FolderId of the 2D Sheet.
        /// </summary>
        /// <example>1</example> 
        public int? FolderId { get; set; }
        
        /// <summary>
        /// The Version of the 2D Sheet.
        /// </summary>
        /// <example>1</example>
        public int Version { get; set; }
        
        /// <summary>
        /// FileSets the 2D Sheet belongs to.
        /// </summary>
        /// <example>[{ id : 12 }]</example>
        public IEnumerable<int> FileSets { get; set; }
        
        /// <summary>
        /// ActiveVersion date <see cref="MD_Project_2DSheets.ActiveVersionDate"/>.
        /// </summary>
        public DateTime ActiveVersionDate { get; set; }
    }
}
