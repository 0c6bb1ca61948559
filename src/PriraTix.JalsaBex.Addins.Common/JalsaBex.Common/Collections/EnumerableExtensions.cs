namespace JalsaBex.Common.Collections;

public static class EnumerableExtensions
{
    /// <summary>Splits the sequence into lists of at most <paramref name="size"/> elements, in order.</summary>
    public static IEnumerable<List<T>> Partition<T>(this IEnumerable<T> source, int size)
    {
        var partition = new List<T>(size);
        foreach (var item in source)
        {
            partition.Add(item);
            if (partition.Count == size)
            {
                yield return partition;
                // A new list after each yield, because the caller keeps the one already returned.
                partition = new List<T>(size);
            }
        }

        // The last, shorter partition; an empty source yields nothing.
        if (partition.Count > 0)
            yield return partition;
    }
}
