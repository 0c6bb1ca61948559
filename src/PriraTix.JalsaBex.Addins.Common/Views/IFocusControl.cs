/*
 * Lets a view place its initial keyboard focus.
 */
namespace PriraTix.JalsaBex.Addins.Common.Views;

public interface IFocusControl
{
    void SetInitialFocus();
}
