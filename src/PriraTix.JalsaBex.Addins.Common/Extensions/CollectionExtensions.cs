namespace PriraTix.JalsaBex.Addins.Common.Extensions;

public static class CollectionExtensions
{
    /// <summary>Adds the items at the end of the collection, in order.</summary>
    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        // A null items argument throws once the loop starts. Items are added in enumeration order.
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
