/*
 * Disposable logger taking informational messages, error messages and exceptions.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Logging;

public interface ILogger : IDisposable
{
    void Info(string message);
    void Error(string message);
    void Exception(Exception exception);
}
