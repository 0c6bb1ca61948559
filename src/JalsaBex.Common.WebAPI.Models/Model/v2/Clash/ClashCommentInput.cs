namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Clash Comment API model for inputs.
    /// </summary>
    public class ClashCommentInput : ClashCommentBase
    {

    }
}
