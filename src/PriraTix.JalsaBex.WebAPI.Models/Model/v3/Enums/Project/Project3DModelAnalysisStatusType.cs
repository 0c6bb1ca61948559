/*
 * Analysis states numbered from 1 for WaitingForProjectSiteOrigin to 5 for Error; zero names none.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Enums.Project
{
    public enum Project3DModelAnalysisStatusType
    {
        WaitingForProjectSiteOrigin = 1,
        Queued,
        Processing,
        Success,
        Error
    }
}
