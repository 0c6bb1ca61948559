/*
 * Answers capability checks as plain booleans and has one asynchronous method that loads data for
 * the selected project.
 */
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public interface IPermissionService
{
    bool CanCreateIssue();

    bool CanEditIssue();

    bool CanArchiveIssue();

    bool CanViewIssue();

    bool CanAddModelsSheets();

    Task LoadForSelectedProjectAsync();
}
