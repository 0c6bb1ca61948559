/*
 * Publishes a batch request asynchronously, returning a list of IFC publish results.
 */
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;

namespace PriraTix.JalsaBex.Addins.Common.Publishing;

public interface IBatchPublisher
{
    Task<List<IfcPublishResult>> Publish(BatchPublishRequest request);
}
