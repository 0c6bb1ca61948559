// Stand-in for Telerik UI for WPF (commercial, not served): ExpressionFunctionContext, which the hosts' start-up code names with typeof only.
namespace Telerik.Expressions
{
    /// <summary>The functions that expressions may call; the add-ins only name the type (to load its assembly early), so it has no members.</summary>
    public class ExpressionFunctionContext
    {
    }
}
