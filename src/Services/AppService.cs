using System;
using VALMEBEX.Common;
using VALMEBEX.Client.ViewModels;
using VALMEBEX.Client.OnlineServices;
using Common.Foundation;
using Common.Helpers;
using VALMEBEX.Client.Registration;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Reflection;

namespace VALMEBEX.Client.Services
{
    /// <summary>
    /// Provides services to the client application relating to app configuration.
    /// </summary>
    public static class AppService
    {
        /// <summary>
        /// Creates an app update check task that runs asynhronously to check for new updates.
        /// </summary>
        /// <param name="showNotificationIfNoUpdate">If true, notifies the user if no update is available.</param>
        public static void CheckForUpdateAsync(bool showNotificationIfNoUpdate = false)
        {
            // Captured on the calling thread so the background task can show its dialog there;
            // call this from the UI thread.
            var dispatcher = Dispatcher.CurrentDispatcher;

            //create update check task
            Task.Factory.StartNew(()=>
            {
                ObservableObject viewModel = null;
                try
                {
                    var appService = new SupportClient();
                    // A null result means no update is available.
                    var updateInfo = appService.CheckForUpdate(CurrentApp);
                    if (updateInfo != null)
                    {
                        viewModel = new UpdateViewModel(updateInfo);
                    }
                    else if (showNotificationIfNoUpdate)
                    {
                        viewModel = new MessageViewModel {Message = Properties.Resources.AppIsUpToDate};
                    }
                }
                catch (Exception)
                {
                    if (showNotificationIfNoUpdate)
                    {
                        viewModel = new MessageViewModel{Message = Properties.Resources.AppUpdateError};
                    }
                }

                if (viewModel != null)
                {
                    // Invoke blocks the worker until the UI thread has set the message.
                    dispatcher.Invoke(new Action(() => DialogService.ShowMessage(viewModel)));
                }
            });
        }

        /// <summary>
        /// Gets a value indicating whether to show an upsell to the user.
        /// </summary>
        public static bool ShowUpsell
        {
            // This value is fixed when FeatureSet is constructed and does not change afterwards.
            get { return FeatureSet.ShowUpsell; }
        }

        /// <summary>
        /// Static field initializers run in declaration order, so CurrentApp is set before
        /// FeatureSet is created.
        /// </summary>
        public static AppInfo CurrentApp = GetCurrentApp();

        /// <summary>
        /// Construction reads stored settings and may start an online validation as soon as
        /// AppService is initialized.
        /// </summary>
        public static readonly FeatureSet FeatureSet = new FeatureSet();

        /// <summary>
        /// Returns an instance of AppInfo.
        /// </summary>
        private static AppInfo GetCurrentApp()
        {
            var appInfo = new AppInfo
            {
                Name = "scanner",
                DisplayName = Properties.Resources.App_Title,
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                InstanceId = Properties.Settings.Default.InstanceId,
                DefaultBrowser = BrowserUtils.GetDefaultBrowserProcessName(),
                OsNameAndVersion = System.Environment.OSVersion.VersionString
            };
            return appInfo;
        }
    }
}
