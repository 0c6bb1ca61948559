namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

public static class ActionUtils
{
    /// <summary>Runs the action; false if it threw a <typeparamref name="TException"/> (other exceptions go on).</summary>
    public static bool TestDoesNotThrow<TException>(Action action) where TException : Exception
    {
        // Exceptions of other types propagate unchanged. An exception derived from TException also
        // counts as TException.
        try
        {
            action();
            return true;
        }
        catch (TException)
        {
            return false;
        }
    }
}
