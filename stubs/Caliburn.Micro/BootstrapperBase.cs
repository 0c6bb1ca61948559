// Stand-in for Caliburn.Micro's BootstrapperBase (not served here): hooks the WPF application's start-up to OnStartup.
using System.Windows;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool isInitialized;

        /// <param name="useApplication">Whether to hook the current WPF <see cref="Application"/>'s events.</param>
        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        /// <summary>
        /// Starts the bootstrapper once: when it uses the application, <see cref="OnStartup"/> runs on its Startup event.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;
            if (useApplication && Application.Current != null)
            {
                Application.Current.Startup += OnStartup;
            }
        }

        /// <summary>
        /// Called when the application starts.
        /// </summary>
        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }
    }
}
