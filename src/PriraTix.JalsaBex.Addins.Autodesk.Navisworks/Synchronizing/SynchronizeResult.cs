/*
 * Counts the clashes approved and reviewed in a synchronization; the updated total is computed
 * from the two.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing
{
    public class SynchronizeResult
    {
        public int ApprovedClashes { get; set; }

        public int ReviewedClashes { get; set; }

        public int UpdatedClashes => ApprovedClashes + ReviewedClashes;
    }
}
