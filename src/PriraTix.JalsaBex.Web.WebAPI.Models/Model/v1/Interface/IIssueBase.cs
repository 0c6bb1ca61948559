/*
 * Issue basics: an Id and a separate Number, plus ProjectId and creation date.
 */
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface
{
    public interface IIssueBase
    {
        int Id { get; set; }
        int ProjectId { get; set; }
        int Number { get; set; }
        DateTime CreationDate { get; set; }
    }
}
