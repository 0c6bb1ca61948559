namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

public static class Retry
{
    /// <summary>
    /// Runs the action until it succeeds, at most <paramref name="maxAttemptCount"/> times, waiting <paramref name="retryInterval"/>
    /// between attempts. Throws an <see cref="AggregateException"/> of every failure when all attempts fail.
    /// </summary>
    public static void Do(Action action, TimeSpan retryInterval, int maxAttemptCount)
    {
        var exceptions = new List<Exception>();
        // With maxAttemptCount of zero or less, the action never runs and an empty
        // AggregateException is thrown.
        for (var attempt = 0; attempt < maxAttemptCount; attempt++)
        {
            // There is no wait before the first attempt, and none after the last failure.
            if (attempt > 0 && retryInterval > TimeSpan.Zero)
            {
                Thread.Sleep(retryInterval);
            }

            try
            {
                action();
                return;
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }
        }

        throw new AggregateException(exceptions);
    }
}
