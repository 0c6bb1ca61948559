using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Shows in the model the location a new issue was created at; each host draws it its own way.
/// </summary>
public abstract class ShowNewManualLocationBase
{
    public void Show(ManualLocation manualLocation)
    {
        // A null location is ignored, so Execute never receives null.
        if (manualLocation is not null)
        {
            Execute(manualLocation);
        }
    }

    protected abstract void Execute(ManualLocation manualLocation);
}
