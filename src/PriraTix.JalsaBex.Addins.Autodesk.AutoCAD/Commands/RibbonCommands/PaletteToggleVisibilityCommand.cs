/*
 * Ribbon command that is always enabled and forwards every execution to
 * JalsaBexApp.TogglePaletteVisibility. The parameter is ignored, and this class never raises
 * CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands.RibbonCommands
{
    internal class PaletteToggleVisibilityCommand : ICommand
    {
        private readonly JalsaBexApp jalsaBexApp;

        public PaletteToggleVisibilityCommand(JalsaBexApp jalsaBexApp)
        {
            this.jalsaBexApp = jalsaBexApp;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            jalsaBexApp.TogglePaletteVisibility();
        }

        public event EventHandler CanExecuteChanged;
    }
}
