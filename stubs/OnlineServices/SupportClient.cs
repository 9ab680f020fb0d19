// Stand-in for the maker's support web service (activation, licence validation, updates and
// error reports), which can't be had. It is a licence server stand-in, so it refuses every
// activation and validation. What a server would hold is kept in a "SupportService" folder
// beside the program: updates/<app name>.txt (first line the newest version, second the
// download address) and errors/, where each report becomes a text file.
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using VALMEBEX.Common;

namespace VALMEBEX.Client.OnlineServices
{
    public class SupportClient
    {
        private static readonly string ServiceFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SupportService");

        public event EventHandler<ValidateActivationCompletedEventArgs> ValidateActivationCompleted;

        public ActivationResponse Activate(ActivationRequest request)
        {
            return new ActivationResponse
            {
                Success = false,
                StatusText = "The registration key was not accepted.",
                PrivateData = new byte[0],
                Signature = new byte[0]
            };
        }

        /// <summary>
        /// Completes on a pool thread, as a service call would, and always refuses.
        /// </summary>
        public void ValidateActivationAsync(ValidationRequest request)
        {
            Task.Factory.StartNew(() =>
            {
                var handler = ValidateActivationCompleted;
                if (handler != null)
                {
                    handler(this, new ValidateActivationCompletedEventArgs(new ValidationResponse { Success = false }));
                }
            });
        }

        /// <summary>
        /// Returns the update that is newer than the running version, or null.
        /// </summary>
        public UpdateInfo CheckForUpdate(AppInfo app)
        {
            var file = Path.Combine(ServiceFolder, "updates", app.Name + ".txt");
            if (!File.Exists(file)) return null;
            var lines = File.ReadAllLines(file);
            if (new Version(lines[0].Trim()) <= new Version(app.Version)) return null;
            return new UpdateInfo { Version = lines[0].Trim(), DownloadUrl = lines[1].Trim() };
        }

        public void ReportError(ErrorInfo error)
        {
            var folder = Path.Combine(ServiceFolder, "errors");
            Directory.CreateDirectory(folder);
            var text = "Application: " + error.App.Name + Environment.NewLine
                + "Version: " + error.App.Version + Environment.NewLine
                + "Instance: " + error.App.InstanceId + Environment.NewLine
                + error.Message;
            File.WriteAllText(Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N") + ".txt"), text);
        }
    }

    public class ValidateActivationCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ValidateActivationCompletedEventArgs(ValidationResponse result)
            : base(null, false, null)
        {
            Result = result;
        }

        public ValidationResponse Result { get; private set; }
    }
}
