/*
 * Small helpers over sequences: lazy enumeration that stops on cancellation, a dictionary built
 * from key/value pairs, and batch removal from an observable collection.
 */
using System.Collections.ObjectModel;

namespace PriraTix.JalsaBex.Addins.Common.Extensions;

public static class SequenceExtensions
{
    /// <summary>Enumerates <paramref name="source"/>, throwing <see cref="OperationCanceledException"/> once the token is cancelled.</summary>
    public static IEnumerable<T> WithCancellation<T>(this IEnumerable<T> source, CancellationToken cancellationToken)
    {
        foreach (var item in source)
        {
            // The token is checked before each item is yielded, so an empty source never checks
            // it.
            cancellationToken.ThrowIfCancellationRequested();
            yield return item;
        }
    }

    /// <summary>
    /// Duplicate keys throw, as they do in Enumerable.ToDictionary.
    /// </summary>
    public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs) =>
        pairs.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

    public static void RemoveRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        // ToList copies the items first, so passing the collection itself does not fail while it
        // is being modified.
        foreach (var item in items.ToList())
        {
            collection.Remove(item);
        }
    }
}
