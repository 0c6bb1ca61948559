/*
 * Marks view models that expose an issue header view model.
 */
namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

public interface IWithIssueHeaderViewModel
{
    IssueHeaderViewModel IssueHeaderViewModel { get; }
}
