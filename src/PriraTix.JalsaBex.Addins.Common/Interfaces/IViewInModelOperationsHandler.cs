/*
 * Disposable handler that performs a single view-in-model action on request.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IViewInModelOperationsHandler : IDisposable
{
    void ExecuteViewInModel();
}
