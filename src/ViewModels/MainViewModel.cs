using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VALMEBEX.Client.Adapters;
using VALMEBEX.Client.Engine;
using VALMEBEX.Client.Model;
using VALMEBEX.Client.Properties;
using VALMEBEX.Client.Services;
using Common;
using Common.Foundation;

namespace VALMEBEX.Client.ViewModels
{
    /// <summary>
    /// The main window's view model: the installed browsers, a scan of one of them and the fix of
    /// what the scan found.
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        private ObservableObject message;
        private int progress;
        private Collection<Violation> violations;
        private BrowserViewModel scannedBrowser;
        private List<BookmarkItem> scannedRoots;
        private BookmarkChecker runningChecker;

        public MainViewModel()
        {
            Title = AppService.FeatureSet.ApplicationTitle;
            ShowUpsell = AppService.ShowUpsell;

            Browsers = new ObservableCollection<BrowserViewModel>();
            AddBrowser(new FirefoxStorage(), "Mozilla Firefox", null);
            AddBrowser(new GoolgeChromeStorage(), "Google Chrome", Resources.GoogleChrome_LimitedSupportMessage);
            var addPortableBrowser = new AddPortableBrowserViewModel();
            // A portable browser chosen later is inserted just before the placeholder, so the
            // placeholder always stays last.
            addPortableBrowser.Selected += (sender, e) => Browsers.Insert(Browsers.IndexOf(addPortableBrowser), e.Browser);
            Browsers.Add(addPortableBrowser);

            CloseMessage = new RelayCommand(() => DialogService.CloseMessage(Message));
            CancelScan = new RelayCommand(() =>
            {
                // The field is read once, because the scan task sets it to null on another thread.
                var checker = runningChecker;
                if (checker != null) checker.CancelValidate();
            });
            Fix = new RelayCommand(OnFix);
            About = new RelayCommand(() => DialogService.ShowMessage(new AboutViewModel()));
            CheckForUpdates = new RelayCommand(() => AppService.CheckForUpdateAsync(true));
            Exit = new RelayCommand(() => Application.Current.Shutdown());
            // Empty fields are passed on as empty strings, never as null.
            Activate = new RelayCommand(() => DialogService.ShowMessage(AppService.FeatureSet.ActivateKey(RegistrationKey ?? "", EmailAddress ?? "").Message));
        }

        public string Title { get; private set; }
        public bool ShowUpsell { get; private set; }
        public ObservableCollection<BrowserViewModel> Browsers { get; private set; }
        public string RegistrationKey { get; set; }
        public string EmailAddress { get; set; }

        public ICommand CloseMessage { get; private set; }
        public ICommand CancelScan { get; private set; }
        public ICommand Fix { get; private set; }
        public ICommand About { get; private set; }
        public ICommand CheckForUpdates { get; private set; }
        public ICommand Exit { get; private set; }
        public ICommand Activate { get; private set; }

        /// <summary>
        /// The dialog shown over the window; null when none is open.
        /// </summary>
        public ObservableObject Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// The running checker's progress, 0 to 100.
        /// </summary>
        public int Progress
        {
            get { return progress; }
            private set
            {
                progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// What the last scan found; null before the first scan ends.
        /// </summary>
        public Collection<Violation> Violations
        {
            get { return violations; }
            private set
            {
                violations = value;
                RaisePropertyChanged("Violations");
            }
        }

        /// <summary>
        /// The browser whose bookmarks the last finished scan read, and that Fix writes to.
        /// </summary>
        public BrowserViewModel ScannedBrowser
        {
            get { return scannedBrowser; }
            private set
            {
                scannedBrowser = value;
                RaisePropertyChanged("ScannedBrowser");
            }
        }

        /// <summary>
        /// Reads the browser's bookmarks, then checks them for duplicates and for addresses that
        /// do not answer on a background task.
        /// </summary>
        public Task Scan(BrowserViewModel browser)
        {
            // The bookmarks are read on the calling thread. The roots are kept because Fix writes
            // this same tree back.
            var roots = browser.Storage.GetBookmarks().ToList();
            var bookmarks = new List<Bookmark>();
            CollectBookmarks(roots, bookmarks);
            // Cleared before the task starts, so a previous scan's results are not shown against
            // the new one while it runs.
            ScannedBrowser = null;
            Violations = null;
            return Task.Factory.StartNew(() =>
            {
                var result = new ValidationResult();
                // Both checkers run in turn and add to one ValidationResult, so Violations holds
                // the duplicate groups and the failing addresses together.
                foreach (var checker in new BookmarkChecker[] { new DuplicatesChecker(), new HttpResponseChecker() })
                {
                    // Progress and the properties below are set on the task's thread, so
                    // PropertyChanged is raised from there.
                    checker.ProgressChanged += (sender, e) => Progress = e.ProgressPercentage;
                    // Set before Validate so that CancelScan reaches the checker that is currently
                    // running.
                    runningChecker = checker;
                    checker.Validate(bookmarks, result);
                }
                runningChecker = null;
                // scannedRoots is set before ScannedBrowser and Violations, so the tree that Fix
                // writes is in place once they become visible.
                scannedRoots = roots;
                ScannedBrowser = browser;
                Violations = result.Violations;
            });
        }

        private void AddBrowser(BookmarksStorage storage, string name, string limitedSupportMessage)
        {
            // Browsers that are not installed are never listed.
            if (!storage.IsBrowserInstalled()) return;
            var browser = new BrowserViewModel(storage)
            {
                Name = name,
                LimitedSupportMessage = limitedSupportMessage,
                IsDefautBrowser = storage.ProcessName == AppService.CurrentApp.DefaultBrowser
            };
            browser.StartScan = new RelayCommand(async () => await Scan(browser));
            Browsers.Add(browser);
        }

        /// <summary>
        /// Folders are descended into and never collected themselves. Any item that is neither a
        /// Folder nor a Bookmark makes the cast throw.
        /// </summary>
        private static void CollectBookmarks(IEnumerable<BookmarkItem> items, List<Bookmark> bookmarks)
        {
            foreach (var item in items)
            {
                var folder = item as Folder;
                if (folder != null)
                {
                    CollectBookmarks(folder.Children, bookmarks);
                }
                else
                {
                    bookmarks.Add((Bookmark)item);
                }
            }
        }

        /// <summary>
        /// Keeps the first bookmark of each duplicated address and removes the others, leaves
        /// duplicated names alone, removes the bookmark of every other violation, and writes the
        /// result to the scanned browser.
        /// </summary>
        private void OnFix()
        {
            // Delete only marks an item in the scanned tree; nothing reaches the browser until
            // Apply.
            foreach (var violation in Violations)
            {
                var duplicates = violation as DuplicateViolation;
                if (duplicates == null)
                {
                    violation.Bookmark.Delete();
                }
                else if (duplicates.Code == ViolationCode.AddressDuplicates)
                {
                    // Keeps the first bookmark in Duplicates order. For example, the group [First,
                    // Second] loses Second.
                    duplicates.Duplicates.Skip(1).ForEach(bookmark => bookmark.Delete());
                }
            }
            // Writes the whole tree read by the scan, not just the violations.
            ScannedBrowser.Storage.Apply(scannedRoots);
        }
    }
}
