namespace JalsaBex.Common.Scheduling;

/// <summary>
/// The schedule can never run (a chosen day exists in none of the chosen months); shown to the user as an error.
/// </summary>
public class ScheduleTriggerValidationErrorException : Exception
{
    /// <summary>
    /// Carries only the message; no inner exception.
    /// </summary>
    public ScheduleTriggerValidationErrorException(string message) : base(message)
    {
    }
}
