/*
 * Holds a sequence of 3D model revision ids, and any enumerable of integers is accepted.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelsRevisionIds
    {
        public IEnumerable<int> RevisionIds { get; set; }
    }
}
