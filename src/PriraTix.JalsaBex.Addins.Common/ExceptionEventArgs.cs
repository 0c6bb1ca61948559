namespace PriraTix.JalsaBex.Addins.Common;

using System;

public class ExceptionEventArgs : EventArgs
{
    #region Constructors

    /// <summary>
    /// Leaves Exception null, so handlers must check it before use.
    /// </summary>
    public ExceptionEventArgs()
    {
    }

    public ExceptionEventArgs(Exception exception)
    {
        Exception = exception;
    }

    #endregion

    #region Public properties

    // Exception either returned from the event originator, or an exception returned as part
    // of an invocation to an external service.
    public Exception? Exception { get; set; }

    #endregion
}
