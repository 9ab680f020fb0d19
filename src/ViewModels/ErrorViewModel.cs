using System;
using System.Windows.Input;
using VALMEBEX.Client.Helpers;
using VALMEBEX.Client.Services;
using Common.Foundation;

namespace VALMEBEX.Client.ViewModels
{
    /// <summary>
    /// Shows an unhandled error and lets the user send it to support with a comment.
    /// </summary>
    public class ErrorViewModel : ObservableObject
    {
        public ErrorViewModel(object error)
        {
            Error = Convert.ToString(error);
            Send = new RelayCommand(() =>
            {
                new ErrorReport(error, Comment).Send();
                DialogService.CloseMessage(this);
            });
            DontSend = new RelayCommand(() => DialogService.CloseMessage(this));
        }

        public string Error { get; private set; }
        public string Comment { get; set; }
        public ICommand Send { get; private set; }
        public ICommand DontSend { get; private set; }
    }
}
