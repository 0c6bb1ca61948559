/*
 * Ribbon command, always enabled, that opens the help address stored in the Url_Help resource.
 * When that resource is null or empty, executing does nothing.
 */
using System.Diagnostics;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands.RibbonCommands
{
    internal class ShowJalsaBexHelpCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var helpUrl = Resources.Url_Help;
            if (string.IsNullOrEmpty(helpUrl) == false)
            {
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = helpUrl,
                    UseShellExecute = true
                };
                // UseShellExecute lets the operating system shell open the address with its
                // default handler instead of starting it as an executable.
                Process.Start(processStartInfo);
            }
        }

        public event System.EventHandler CanExecuteChanged;
    }
}
