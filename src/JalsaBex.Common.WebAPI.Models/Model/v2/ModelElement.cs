/*
 * Names a whole model and identifies it by GUID; view states list hidden models with it.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ModelElement
    {
        public string ModelName { get; set; }

        public string ModelGuid { get; set; }
    }
}
