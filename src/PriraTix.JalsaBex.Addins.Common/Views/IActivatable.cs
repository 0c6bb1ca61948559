/*
 * Has no access modifier, so it is internal to this assembly.
 */
namespace PriraTix.JalsaBex.Addins.Common.Views;

interface IActivatable
{
    void Activate();
}
