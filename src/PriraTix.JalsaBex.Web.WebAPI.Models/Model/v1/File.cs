using System;
using PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    public class File : IFileBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public string Extension { get; set; }
        public DateTime Date { get; set; }
        public string ThumbnailURL { get; set; }
        public DateTime? ThumbnailURLExpiration { get; set; }
        public string URL { get; set; }
        public DateTime? URLExpiration { get; set; }
    }
}
