/*
 * Shared shape of a file record: id, name, size, extension and date. It also has a file URL and a
 * thumbnail URL, each paired with an optional expiration time.
 */
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface
{
    public interface IFileBase
    {
        int Id { get; set; }
        string Name { get; set; }
        long Size { get; set; }
        string Extension { get; set; }
        DateTime Date { get; set; }
        string ThumbnailURL { get; set; }
        DateTime? ThumbnailURLExpiration { get; set; }
        string URL { get; set; }
        DateTime? URLExpiration { get; set; }
    }
}
