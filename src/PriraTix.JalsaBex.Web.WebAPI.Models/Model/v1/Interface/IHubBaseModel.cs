/*
 * Hub basics: id, name, creation date and a snapshot File.
 */
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface
{
    public interface IHubBaseModel
    {
        int Id { get; set; }
        string Name { get; set; }
        File Snapshot { get; set; }
        DateTime CreationDate { get; set; }
    }
}
