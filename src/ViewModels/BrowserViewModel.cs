/*
 * Holds one browser's display state and scan command, and wraps the bookmark storage it is given.
 * Fix support starts as true until changed.
 */
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Services;
using System.Windows.Input;
using Common.Foundation;

namespace VALMEBEX.Client.ViewModels
{
    public class BrowserViewModel : ObservableObject
    {
        public BrowserViewModel(BookmarksStorage storage)
        {
            Storage          = storage;
            SupportsFixes    = true;
        }

        public bool IsDefautBrowser { get; set; }
        public bool IsChecked { get; set; }
        public bool SupportsFixes { get; set; }
        public string IconPath { get; set; }
        public string Name { get; set; }
        public BookmarksStorage Storage { get; set; }
        /// <summary>
        /// The constructor leaves this null, so subclasses or callers must assign it.
        /// </summary>
        public ICommand StartScan { get; set; }

        public string LimitedSupportMessage { get; set; }

        /// <summary>
        /// Any non-empty LimitedSupportMessage makes this true, and there is no separate flag.
        /// </summary>
        public bool HasLimitedFixSupport => !string.IsNullOrEmpty(LimitedSupportMessage);
    }
}
