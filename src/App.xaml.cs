using System;
using System.Windows;
using VALMEBEX.Client.Properties;
using VALMEBEX.Client.Services;
using VALMEBEX.Client.ViewModels;

namespace VALMEBEX.Client
{
    public partial class App : Application
    {
        /// <summary>
        /// Gives this installation its id before AppService reads it, shows unhandled errors in
        /// the error dialog and checks for updates.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (string.IsNullOrEmpty(Settings.Default.InstanceId))
            {
                Settings.Default.InstanceId = Guid.NewGuid().ToString();
                Settings.Default.Save();
            }

            DispatcherUnhandledException += (sender, args) =>
            {
                DialogService.ShowMessage(new ErrorViewModel(args.Exception));
                args.Handled = true;
            };

            base.OnStartup(e);
            AppService.CheckForUpdateAsync();
        }
    }
}
