namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// Base of the results that keep the error that occurred while producing them
/// </summary>
public abstract class WithExceptionInfoBase
{
    public bool HasError { get; private set; }

    public Exception Exception { get; private set; }

    public string ErrorMessage { get; private set; }

    /// <summary>
    /// A null exception still marks the result as failed; ErrorMessage is then null.
    /// </summary>
    public void SetError(Exception exception)
    {
        HasError = true;
        Exception = exception;
        ErrorMessage = exception?.Message;
    }
}
