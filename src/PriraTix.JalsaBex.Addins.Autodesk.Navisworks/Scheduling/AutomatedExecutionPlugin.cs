/*
 * A hidden add-in with no UI location. When executed, it sets up the Navisworks bootstrapper if
 * needed, resolves AutomatedPublishBootstrapper from the container and starts an automated
 * publish. Its parameters are ignored and it always returns 0.
 */
using Autodesk.Navisworks.Api.Plugins;

using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;

using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Scheduling;

[Plugin("PriraTix.JalsaBexAutomatedPlugin", "BIMO", DisplayName = "Telrevex Konekt Automated execution plugin")]
[AddInPlugin(AddInLocation.None)]
public class AutomatedExecutionPlugin : AddInPlugin
{
    public override int Execute(params string[] parameters)
    {
        ExecuteScheduledPublishUnattended();
        return 0;
    }

    private static void ExecuteScheduledPublishUnattended()
    {
        // Must run before Resolve so the container is populated even when no other plugin has set
        // it up yet.
        NavisworksBootstrapper.InitializeIfNeeded();
        var automatedPublishBootstrapper = IocContainer.Instance.Resolve<AutomatedPublishBootstrapper>();
        automatedPublishBootstrapper.StartAutomatedPublish();
    }
}
