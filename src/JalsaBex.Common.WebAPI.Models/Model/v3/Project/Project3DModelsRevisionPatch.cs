/*
 * The patchable file names of a 3D model revision, the Bt3d file and the IFC properties file, each
 * reachable through a JSON Patch path.
 */
using System.ComponentModel.DataAnnotations;

using Marvin.JsonPatch.Operations;

using Newtonsoft.Json;
using Enums = JalsaBex.Common.WebAPI.Models.Model.v3.Enums.Project;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project 
{
    public class Project3DModelsRevisionPatch
    {
        public string Bt3dFileName { get; set; }


        public string IfcPropertiesFileName { get; set; }
    }
}
