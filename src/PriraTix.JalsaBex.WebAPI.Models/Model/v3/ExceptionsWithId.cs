/*
 * Pairs an item id with the error messages collected for it.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ExceptionsWithId
    {
        public int Id { get; set; }
        public List<string> Exceptions { get; set; }
    }
}
