/*
 * Ribbon command that forwards to the main window view model's OpenSettingsCommand with a null
 * parameter. It reports itself disabled when no JalsaBexApp was supplied.
 */
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands;
using PriraTix.JalsaBex.Addins.Common.Commands;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands.RibbonCommands
{
    public class ShowJalsaBexSettingsCommand : ICommand
    {
        private readonly JalsaBexApp jalsaBexApp;

        public ShowJalsaBexSettingsCommand(JalsaBexApp jalsaBexApp)
        {
            this.jalsaBexApp = jalsaBexApp;
        }

        public bool CanExecute(object parameter)
        {
            // The inner command's CanExecute is read on every call, so the ribbon button follows
            // the settings command's state whenever it is re-queried.
            return jalsaBexApp != null && jalsaBexApp.CommandManager.MainWindowViewModel.OpenSettingsCommand.CanExecute(null);
        }

        public void Execute(object parameter)
        {
            jalsaBexApp?.CommandManager.MainWindowViewModel.OpenSettingsCommand.Execute(null);
        }

        public event System.EventHandler CanExecuteChanged;
    }
}
