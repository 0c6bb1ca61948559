using System.Windows;
using PriraTix.JalsaBex.Serialization.XML;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

public static class ViewpointHelper
{
    /// <summary>The size (pixels) of the snapshots the add-ins take of a view for an issue.</summary>
    public static Size GetIssueThumbnailSize() => new(1024, 768);

    /// <summary>Viewpoint data (selected or hidden elements) as the compressed bytes the viewpoint stores.</summary>
    public static byte[] SerializeViewpointData<T>(T data) where T : class =>
        data is null ? null : new CompressedDataContractSerializer<T>().Serialize(data);
}
