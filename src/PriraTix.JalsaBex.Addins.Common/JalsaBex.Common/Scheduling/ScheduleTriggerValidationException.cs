namespace JalsaBex.Common.Scheduling;

/// <summary>
/// The schedule's options are incomplete (no day, week or month chosen); shown to the user as a warning.
/// </summary>
public class ScheduleTriggerValidationException : Exception
{
    /// <summary>
    /// Carries only the message; no inner exception.
    /// </summary>
    public ScheduleTriggerValidationException(string message) : base(message)
    {
    }
}
