namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

/// <summary>
/// Represents an item that can be used in the CheckComboBox
/// </summary>
public interface ICheckComboBoxItemModel
{
    /// <summary>
    /// Used in the markup to change binding behaviors
    /// </summary>
    bool IsSelectAllItem { get; }
}
