namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Clash Oversize Groups publish options.
    /// </summary>
    public enum ClashOversizeGroupsPublishOption
    {
        /// <summary>
        /// The publish group viewpoint and first clash.
        /// </summary>
        PublishGroupViewpointAndFirstClash,

        /// <summary>
        /// The do not publish oversize group.
        /// </summary>
        DoNotPublishOversizeGroup,

        /// <summary>
        /// Values are implicit from 0 in declaration order, so a new option must go at the end to
        /// keep the existing numbers.
        /// </summary>
        KeepAllInSameModel,

        SplitIntoSeveralModels,

        CreateIssues
    }
}
