/*
 * Narrows the publishing source model to a Navisworks Model: the Model property casts the base
 * value with as, giving null for any other type.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Publishing
{
    public class NavisworksPublishIfcSourceModel : PublishIfcSourceModel
    {
        public Model Model => base.Model as Model;

        public NavisworksPublishIfcSourceModel(string name, Model model, string virtualPath) : base(name, model, virtualPath)
        {
        }
    }
}
