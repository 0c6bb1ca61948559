/*
 * Exposes one command that calls the session manager's SkipWaitingForLogoutConfirmation, so the
 * view can let the user stop waiting for the logout confirmation.
 */
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class LogoutViewModel : ViewModel
    {
        public ICommand SkipWaitingForLogoutConfirmationCommand { get; }

        public LogoutViewModel(ISessionManager sessionManager)
        {
            SkipWaitingForLogoutConfirmationCommand = new RelayCommand(sessionManager.SkipWaitingForLogoutConfirmation);
        }
    }
}
