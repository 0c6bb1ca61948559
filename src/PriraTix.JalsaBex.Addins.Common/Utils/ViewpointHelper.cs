using System.Windows;
using PriraTix.JalsaBex.Serialization.XML;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// A null payload stays null rather than becoming an empty compressed block.
/// </summary>
public static class ViewpointHelper
{
    /// <summary>The size, in pixels, of the snapshot a host takes of its view for an issue's viewpoint.</summary>
    public static Size GetIssueThumbnailSize() => new Size(1024, 768);

    /// <summary>The viewpoint's selected or hidden elements, compressed as the viewpoint view model reads them back.</summary>
    public static byte[] SerializeViewpointData<T>(T data) where T : class =>
        data == null ? null : new CompressedDataContractSerializer<T>().Serialize(data);
}
