using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Mention API model.
    /// </summary>
    public class Mentioned
    {
        /// <summary>
        /// Get Or set list of mentioned users.
        /// </summary>
        public List<int> MentionedUsers { get; set; }

        /// <summary>
        /// Get Or set list of mentioned teams.
        /// </summary>
        public List<int> MentionedTeams { get; set; }
    }
}
