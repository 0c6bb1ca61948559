namespace PriraTix.JalsaBex.Addins.Common.Views.Page;

/// <summary>
/// The panel page shown while the user picks a point in the model; its data context is a
/// <see cref="ViewModels.PointLocationOperationViewModel"/>.
/// </summary>
public partial class PointLocationOperationPage
{
    /// <summary>
    /// Has no parameters, so the container builds it; the data context is set separately.
    /// </summary>
    public PointLocationOperationPage()
    {
        InitializeComponent();
    }
}
