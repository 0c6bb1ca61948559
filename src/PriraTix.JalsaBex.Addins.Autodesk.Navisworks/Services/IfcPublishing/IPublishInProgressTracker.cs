/*
 * Declares a flag telling whether a publish is running, with calls to set and clear it.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public interface IPublishInProgressTracker
    {
        bool IsPublishInProgress { get; }

        void SetPublishInProgress();

        void SetPublishEnded();
    }
}
