/*
 * Starts the WPF application. The constructor registers the Syncfusion license, and startup then
 * configures log4net and writes a start banner before the base startup runs.
 */
using log4net;
using log4net.Config;
using System.Windows.Threading;
using System.Windows;
using Newtonsoft.Json;
using FMSConfig.Config;
using System.Windows.Controls;

namespace FMSConfig
{
    public partial class App : Application
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(App));

        public App()
        {
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Logging is set up from the log4net section of the application's config file.
            XmlConfigurator.Configure();
            // Written after Configure so that the appenders set up from the config file receive
            // it.
            log.Info("        =============  Start Application  =============        ");
            base.OnStartup(e);
        }
    }
}
