/*
 * Pairs an entity id with the list of error messages collected for it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ExceptionsWithId
    {
        public int Id { get; set; }

        public List<string> Exceptions { get; set; }
    }
}
