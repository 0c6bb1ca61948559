/*
 * Settings window that counts the controls currently in a validation error and publishes that
 * count as the view model's ErrorCount. A control joins the tracked list on its first validation
 * error. It leaves the list, and the count drops, when its binding next transfers data in either
 * direction. Both constructors attach a behavior that limits the group-threshold box to digits.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PriraTix.JalsaBex.Addins.Common.Behaviors.NumericalTextBox;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Microsoft.Xaml.Behaviors;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class UserApplicationSettingsView : TypedWindowBase<UserApplicationSettingsViewModel>
{
    private readonly UserApplicationSettingsViewModel viewModel = null!;
    private readonly NumericalTextBoxBehavior clashesToIssuesGroupThresholdBehavior;
    /// <summary>
    /// Each sender appears at most once, so the list length always matches the count this class has
    /// added.
    /// </summary>
    private List<object> invalidElements = [];

    public UserApplicationSettingsView()
    {
        InitializeComponent();
        clashesToIssuesGroupThresholdBehavior = CreateClashesToIssuesGroupThresholdBehavior();
        // Attaching must follow InitializeComponent, because the named text box exists only after
        // that.
        clashesToIssuesGroupThresholdBehavior.Attach(ClashesToIssuesGroupThreshold);
    }

    public UserApplicationSettingsView(UserApplicationSettingsViewModel viewModel) : base(viewModel)
    {
        this.viewModel = viewModel;
        InitializeComponent();
        clashesToIssuesGroupThresholdBehavior = CreateClashesToIssuesGroupThresholdBehavior();
        clashesToIssuesGroupThresholdBehavior.Attach(ClashesToIssuesGroupThreshold);
    }

    private void ValidationError(object sender, ValidationErrorEventArgs e)
    {
        // Two errors from the same text box raise ErrorCount from 0 to 1, not 2. A later binding
        // update removes that box and returns the count to 0.
        if (!invalidElements.Contains(sender))
        {
            invalidElements.Add(sender);
            viewModel.ErrorCount += 1;
        }
    }

    private void BindingTargetUpdated(object sender, DataTransferEventArgs e)
    {
        if (invalidElements.Remove(sender))
        {
            viewModel.ErrorCount -= 1;
        }
    }

    private void BindingSourceUpdated(object sender, DataTransferEventArgs e)
    {
        if (invalidElements.Remove(sender))
        {
            viewModel.ErrorCount -= 1;
        }
    }

    private static NumericalTextBoxBehavior CreateClashesToIssuesGroupThresholdBehavior()
    {
        // The pattern accepts only ASCII digits, rejecting signs, spaces and decimal points. With
        // MaxLength 3, valid entries run from 0 to 999.
        return new NumericalTextBoxBehavior
        {
            RegularExpression = @"^[0-9]+$",
            MaxLength = 3
        };
    }
}
