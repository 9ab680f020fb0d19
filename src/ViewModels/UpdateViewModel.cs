using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using VALMEBEX.Client.Properties;
using VALMEBEX.Client.Services;
using VALMEBEX.Common;
using Common.Foundation;

namespace VALMEBEX.Client.ViewModels
{
    /// <summary>
    /// Offers a newer version: Yes opens its download address and closes the application, No
    /// goes on with the session.
    /// </summary>
    public class UpdateViewModel : ObservableObject
    {
        public UpdateViewModel(UpdateInfo updateInfo)
        {
            Message = Resources.AppIsOutOfDate;
            Yes = new RelayCommand(() =>
            {
                Process.Start(updateInfo.DownloadUrl);
                Application.Current.Shutdown();
            });
            No = new RelayCommand(() => DialogService.CloseMessage(this));
        }

        public string Message { get; private set; }
        public ICommand Yes { get; private set; }
        public ICommand No { get; private set; }
    }
}
