/*
 * Caliburn.Micro bootstrapper that passes true to the BootstrapperBase constructor and overrides
 * OnStartup with an empty body, so startup adds nothing of its own.
 */
using PriraTix.JalsaBex.Addins.Common.Services;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;
using Caliburn.Micro;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common
{
    class CommonBootstrapper : BootstrapperBase
    {
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
           
        }

        public CommonBootstrapper():base(true)
        {
            
        }
	}
}
