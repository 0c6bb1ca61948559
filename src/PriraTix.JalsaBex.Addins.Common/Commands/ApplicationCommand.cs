/*
 * Wraps another ICommand so callers can veto execution and see failures in a dialog. Execute
 * raises Executing with a cancellable argument and runs the inner Command unless a handler
 * cancelled. Any exception is shown in an ExceptionViewer. CanExecute delegates to the inner
 * Command, and re-query is tied to WPF's CommandManager.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
  public class ApplicationCommand : ICommand
  {
    public ICommand Command
    {
      get;
      set;
    }

    public string Text { get; set; }

    public ApplicationCommand(string text)
    {
      this.Text = text;
    }

    public ApplicationCommand()
      : this(string.Empty)
    {
    }

    /// <summary>
    /// Throws when no inner Command is set; unlike the same check in Execute, this exception is not
    /// caught here.
    /// </summary>
    public bool CanExecute(object parameter)
    {
      if (this.Command == null)
        throw new InvalidOperationException("Command is not defined.");
      return this.Command.CanExecute(parameter);
    }

    public void Execute(object parameter)
    {
      try
      {
        if (this.Command == null)
          throw new InvalidOperationException("Command is not defined.");
        CancelEventArgs e = new CancelEventArgs();
        this.OnExecuting(e);
        if (e.Cancel)
          return;
        this.Command.Execute(parameter);
      }
      catch (Exception ex)
      {
        new ExceptionViewer(Resources.Error_Unexpected, ex).ShowDialog();
      }
    }

    /// <summary>
    /// Handlers are attached to the global RequerySuggested event, so RaiseCanExecuteChanged
    /// re-queries every such command, not just this one.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public event EventHandler<CancelEventArgs> Executing;

    protected virtual void OnExecuting(CancelEventArgs e)
    {
      this.Executing?.Invoke(this, e);
    }

    public static void RaiseCanExecuteChanged()
    {
      CommandManager.InvalidateRequerySuggested();
    }

    protected static T ResolveService<T>()
    {
      return IocContainer.Instance.Resolve<T>();
    }
  }
}
