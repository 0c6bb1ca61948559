/*
 * Event signature for a chosen suggestion, which is reported as a dependency property change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PriraTix.JalsaBex.Addins.Common.Behaviors.AutoComplete;

public delegate void SuggestionSelectedHandler(object sender, DependencyPropertyChangedEventArgs eventArgs);
