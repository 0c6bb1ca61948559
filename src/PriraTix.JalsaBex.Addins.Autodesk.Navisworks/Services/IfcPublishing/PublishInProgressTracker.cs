/*
 * Keeps the publish-in-progress flag in one property: SetPublishInProgress sets it and
 * SetPublishEnded clears it.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public class PublishInProgressTracker : IPublishInProgressTracker
    {
        public bool IsPublishInProgress { get; private set; }

        public void SetPublishInProgress()
        {
            IsPublishInProgress = true;
        }

        public void SetPublishEnded()
        {
            IsPublishInProgress = false;
        }
    }
}
