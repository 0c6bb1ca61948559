/*
 * File set input that declares no members of its own and takes everything from NamedItem.
 */
using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Marvin.JsonPatch.Operations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectFileSetInput : NamedItem
    {
    }
}
