/*
 * Converts a Navisworks Comment into the web API's v2 ViewCommentInput, filling author title,
 * creation date, body and id.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

using WebAPI = global::JalsaBex.Common.WebAPI;
using WebAPIModel = global::JalsaBex.Common.WebAPI.Models.Model;
using global::Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common;

public static class MappingExtensions
{
    public static string ToAuthorName(this Comment comment)
    {
        // Falls back from display name to the author's ToString, then to an empty string, so the
        // result is never null.
        return comment.Author?.DisplayName ?? comment.Author?.ToString() ?? string.Empty;
    }

    public static WebAPIModel.v2.ViewCommentInput ToApiNavisworksSavedViewComment(this Comment comment)
    {
        // GetValueOrDefault sends default(DateTime) when the comment has no creation date.
        var result = new WebAPIModel.v2.ViewCommentInput
        {
            AuthorTitle = comment.ToAuthorName(),
            Date = comment.CreationDate.GetValueOrDefault(),
            Value = comment.Body,
            CommentUniqueId = comment.Id.ToString()
        };

        return result;
    }
}
