using System.Runtime.CompilerServices;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Extensions;

public static class ViewModelExtensions
{
    /// <summary>Stores <paramref name="value"/> in <paramref name="field"/> and notifies the change, if it differs.</summary>
    public static bool SetProperty<T>(this ViewModel viewModel, ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        // Compared with EqualityComparer<T>.Default, so null equals null, and equal values raise
        // no notification.
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        // The field is set before notifying, so handlers read the new value.
        field = value;
        viewModel.NotifyOfPropertyChange(propertyName);
        return true;
    }
}
