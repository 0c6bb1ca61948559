/*
 * Project basics: id, owning HubId, name and creation date.
 */
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface
{
    public interface IProjectBaseModel
    {
        int Id { get; set; }
        int HubId { get; set; }
        string Name { get; set; }
        DateTime CreationDate { get; set; }
    }
}
