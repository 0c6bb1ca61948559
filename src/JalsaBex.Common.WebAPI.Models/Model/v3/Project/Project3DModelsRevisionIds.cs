/*
 * Carries the ids of 3D model revisions as a sequence of integers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelsRevisionIds
    {
         public IEnumerable<int> RevisionIds { get; set; }
    }
}
