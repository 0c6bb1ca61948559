// Stand-in for geometry3Sharp's gs.LinearFalloff (not served): the add-ins only name it in typeof to load the assembly early.
namespace gs
{
    public class LinearFalloff
    {
    }
}
