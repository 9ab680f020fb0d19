/*
 * Adds a path and a placeholder flag for portable browsers, and supplies a placeholder item whose
 * scan command opens a folder picker. The placeholder has no real bookmarks, so it is built on a
 * NullBookmarksStorage. Its command takes the result of SelectPortableBrowser and raises Selected
 * only when that result is non-null. If the user confirms the dialog, a message is shown first.
 */
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Services;
using VALMEBEX.Client.Properties;
using System;
using Common.Foundation;
using System.Windows.Forms;

namespace VALMEBEX.Client.ViewModels
{
    public class PortableBrowserViewModel : BrowserViewModel
    {
        public PortableBrowserViewModel(BookmarksStorage storage)
            : base(storage)
        {
        }

        public string Path { get; set; }

        public bool IsNewItemPlaceholder { get; set; }
    }

    public class AddPortableBrowserViewModel : PortableBrowserViewModel
    {
        public AddPortableBrowserViewModel()
            : base(new NullBookmarksStorage())
        {
            IsNewItemPlaceholder    = true;
            Name                    = Resources.AddPortableBrowser_Text;
            IconPath                = @"Images/usb-white2.png";
            StartScan               = new RelayCommand(OnSelectPortableBrowser);
        }

        public event EventHandler<ProtableBrowserSelectedArgs> Selected;

        private void OnSelectPortableBrowser()
        {
            PortableBrowserViewModel portableBrowser = SelectPortableBrowser();
            if (portableBrowser == null)
                return;

            // Copying the delegate to a local keeps a handler that unsubscribes after the null
            // check from causing a null call.
            var handler = Selected;
            if (handler != null)
                handler(this, new ProtableBrowserSelectedArgs { Browser = portableBrowser });
        }

        private PortableBrowserViewModel SelectPortableBrowser()
        {
            // The using block disposes the dialog whatever the user chooses.
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    DialogService.ShowMessage(Resources.AddPortableBrowser_NoPortableBrowsers);
                }
            }

            return null;
        }
    }

    public class ProtableBrowserSelectedArgs : EventArgs
    {
        public PortableBrowserViewModel Browser { get; set; }
    }
}
