using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Serialization.XML;

/// <summary>
/// Writes and reads an object as gzip-compressed DataContract XML, the format of the element lists stored with viewpoints.
/// </summary>
public class CompressedDataContractSerializer<T>
{
    private readonly DataContractSerializer serializer = new(typeof(T));

    public byte[] Serialize(T value)
    {
        using var output = new MemoryStream();
        // The gzip stream must be disposed before ToArray, or its final block and footer are
        // missing from the output.
        using (var zip = new GZipStream(output, CompressionLevel.Optimal))
        {
            serializer.WriteObject(zip, value);
        }

        return output.ToArray();
    }

    public T Deserialize(byte[] data)
    {
        // Disposing the gzip stream also disposes the memory stream it wraps. Data that is not
        // gzip makes reading throw.
        using var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
        return (T)serializer.ReadObject(zip);
    }
}
