using Common.Foundation;
using VALMEBEX.Client.ViewModels;
using System.Windows;

namespace VALMEBEX.Client.Services
{
    public class DialogService
    {
        /// <summary>
        /// Shows a message box with the specified message.
        /// </summary>
        /// <param name="message">The message to show.</param>
        public static void ShowMessage(string message)
        {
            var messageViewModel = new MessageViewModel {Message = message};
            ShowMessage(messageViewModel);
        }

        /// <summary>
        /// Shows an asynchronous message box using the specified view model.
        /// </summary>
        /// <param name="messageViewModel">The message view model to show.</param>
        public static void ShowMessage(ObservableObject messageViewModel)
        {
            // Only one message is held at a time; setting this replaces any message already shown.
            MainViewModel.Message = messageViewModel;
        }

        /// <summary>
        /// Closes the currently opened message dialog box.
        /// </summary>
        public static void CloseMessage(ObservableObject errorViewModel)
        {
            // Clears whatever message is currently shown; the argument is not consulted.
            MainViewModel.Message = null;
        }

        static MainViewModel MainViewModel
        {
            // Requires the UI thread and a main window whose DataContext is a MainViewModel;
            // otherwise this returns null and setting Message throws.
            get { return (Application.Current.MainWindow.DataContext as MainViewModel); }
        }
    }
}
