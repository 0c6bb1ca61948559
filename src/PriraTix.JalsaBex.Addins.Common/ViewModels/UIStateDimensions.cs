namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

/// <summary>
/// Sizes of the issue panel's background image and action menu, which depend on whether the section-box filter is shown.
/// </summary>
public static class UIStateDimensions
{
    /// <summary>
    /// Each step adds 30 to both values: 200/10, then 230/40, then 260/70.
    /// </summary>
    public static readonly PanelDimensions NoFilterIssues = new(200, 10);

    public static readonly PanelDimensions FilterIssuesWithoutSectioning = new(230, 40);

    public static readonly PanelDimensions FilterIssuesWithSectioning = new(260, 70);

    /// <summary>
    /// Immutable, so the three shared instances can be handed out freely.
    /// </summary>
    public sealed class PanelDimensions
    {
        public PanelDimensions(double backgroundImageHeight, double actionsMenuMarginBottom)
        {
            BackgroundImageHeight = backgroundImageHeight;
            ActionsMenuMarginBottom = actionsMenuMarginBottom;
        }

        public double BackgroundImageHeight { get; }

        public double ActionsMenuMarginBottom { get; }
    }
}
