/*
 * Trace listener whose Write and WriteLine both discard the message, so routed output produces
 * nothing.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System.Diagnostics;

public class DebugTraceListener : TraceListener
{
    #region Constructors

    #endregion

    #region Public Methods

    public override void Write(string message)
    {
    }
    public override void WriteLine(string message)
    {
    }

    #endregion
}
