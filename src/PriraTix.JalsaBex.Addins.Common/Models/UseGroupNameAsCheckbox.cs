using System.ComponentModel;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The option, next to the issue group, of taking the group from a name the host knows (such as the clash test's name).
/// </summary>
public class UseGroupNameAsCheckbox : INotifyPropertyChanged
{
    private bool isChecked;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Whether the option is offered.</summary>
    public bool Show { get; set; }

    public string Label { get; set; }

    /// <summary>
    /// Only IsChecked raises PropertyChanged, on every set, even an unchanged one. A view reads
    /// Show and Label only once.
    /// </summary>
    public bool IsChecked
    {
        get => isChecked;
        set
        {
            isChecked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
        }
    }
}
