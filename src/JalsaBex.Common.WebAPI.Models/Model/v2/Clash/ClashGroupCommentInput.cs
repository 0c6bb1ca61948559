namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Clash Group Comment API model for inputs.
    /// </summary>
    public class ClashGroupCommentInput : ClashCommentBase
    {

    }
}
