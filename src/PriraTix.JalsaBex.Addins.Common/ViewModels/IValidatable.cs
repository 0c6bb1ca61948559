/*
 * Adds an IsValid flag on top of per-property IDataErrorInfo validation.
 */
using System.ComponentModel;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

public interface IValidatable : IDataErrorInfo
{
    bool IsValid { get; }
}
