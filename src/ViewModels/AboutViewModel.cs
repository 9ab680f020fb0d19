/*
 * Gathers the About view's data once, at construction, from the static AppService. The setters
 * raise no change notifications, so later changes to AppService are not shown.
 */
using VALMEBEX.Client.Registration;
using VALMEBEX.Client.Services;
using Common.Foundation;

namespace VALMEBEX.Client.ViewModels
{
    public class AboutViewModel : ObservableObject
    {
        public AboutViewModel()
        {
            IconPath    = "pack://application:,,,/Images/abscaner.ico";
            AppName     = AppService.FeatureSet.ApplicationTitle;
            AppVersion  = AppService.CurrentApp.Version;
            InstanceId  = AppService.CurrentApp.InstanceId;

            var featureSet      = AppService.FeatureSet;
            IsPremium           = featureSet.IsPremium;
            RegistrationKeyHint = featureSet.RegistrationKeyHint;
        }

        public string IconPath { get; set; }
        public string AppName { get; set; }
        /// <summary>
        /// The constructor does not assign this, so it stays null unless a caller sets it.
        /// </summary>
        public string AppDisplayName { get; set; }
        public string AppVersion { get; set; }
        public string InstanceId { get; set; }
        public bool IsPremium { get; set; }
        public string RegistrationKeyHint { get; set; }
    }
}
