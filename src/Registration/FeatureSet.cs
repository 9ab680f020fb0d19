using System;
using VALMEBEX.Client.OnlineServices;
using VALMEBEX.Common;
using VALMEBEX.Client.Services;
using VALMEBEX.Client.Properties;
using System.Security.Cryptography;
using System.Configuration;
using Common.Helpers;
using VALMEBEX.Client.ViewModels;

namespace VALMEBEX.Client.Registration
{
    #region FeatureSet
    /// <summary>
    /// Manages a set of software features.
    /// </summary>
    public class FeatureSet
    {

        /// <summary>
        /// Initializes a new instance of the FeatureSet class.
        /// </summary>
        public FeatureSet()
        {
            // Premium state, upsell flag and title are computed once here; later changes to stored
            // activation data take effect only in a new instance.
            CheckForFeatures();
        }

        /// <summary>
        /// Gets a value indicating whether the premium feature set is available.
        /// </summary>
        public bool IsPremium { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to show an upsell to the user.
        /// </summary>
        public bool ShowUpsell { get; private set; }

        /// <summary>
        /// Gets or sets a registration key hint.
        /// </summary>
        public string RegistrationKeyHint { get; set; }

        /// <summary>
        /// Gets or sets the application title.
        /// </summary>
        public string ApplicationTitle { get; set; }

        /// <summary>
        /// Validates and processes an activation key.
        /// </summary>
        /// <param name="regKey">The registration key value.</param>
        /// <param name="emailAddress">The registration email address provided by the user</param>
        /// <returns>A result of activation.</returns>
        public ActivationResult ActivateKey(string regKey, string emailAddress)
        {
            if (regKey == null)
                throw new ArgumentNullException("regKey");

            if (emailAddress == null)
                throw new ArgumentNullException("emailAddress");

            var appService = new SupportClient();

            var request = new ActivationRequest
            {
                Application = AppService.CurrentApp,
                InstanceId = Settings.Default.InstanceId,
                Culture = System.Globalization.CultureInfo.CurrentUICulture.Name,
                CompIdentity = SystemUtils.GetSystemHardDriveSerialNumber(),
                MachineName = Environment.MachineName,
                UserName = Environment.UserName,
                EmailAddress = emailAddress,
                KeyValue =  regKey
            };

            // This call is synchronous and blocks the caller until the support service responds.
            var result = appService.Activate(request);
            //save the data
            SaveActivationData(result.PrivateData, result.Signature, result.RegistrationKeyHint);

            return new ActivationResult { Success = result.Success, Message = result.StatusText, PrivateData = result.PrivateData, Signature = result.Signature, RegistrationKeyHint = result.RegistrationKeyHint };
        }

        #region Events

        /// <summary>
        /// Occurs when supplied the activation key failed validation.
        /// </summary>
        public event EventHandler ValidateActivationFailed;

        protected virtual void OnValidateActivationFailed()
        {
            // Copying to a local keeps a handler removed on another thread between the null check
            // and the call from causing a NullReferenceException.
            var handler = ValidateActivationFailed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Saves activation data to settings. Note that this method is NOT threadsafe.
        /// </summary>
        private void SaveActivationData(byte[] data, byte[] signature, string regKeyHint)
        {
            //protect the data...
            data = ProtectedData.Protect(data, null, DataProtectionScope.LocalMachine);

            // Only the data is DPAPI-protected; the signature and hint are stored as given, and
            // Save persists all three together.
            Settings.Default.PrivateActivationData = data;
            Settings.Default.ActivationSignature = signature;
            Settings.Default.RegistrationKeyHint = regKeyHint;
            Settings.Default.Save();
        }

        /// <summary>
        /// Checks initial status for premium feature set
        /// </summary>
        private void CheckForFeatures()
        {
            var activationData = GetActivationData();
            
            // Premium means stored data was found, decrypted and its signature verified locally;
            // the online check below only follows that.
            this.IsPremium = activationData != null;

            // Validation runs asynchronously, so IsPremium stays true here; a failed online check
            // surfaces only through ValidateActivationFailed.
            if (this.IsPremium)
            {
                //lets validate, just in case
                StartValidation(activationData);
            }

            //try to get the reg key hint
            this.RegistrationKeyHint = Settings.Default.RegistrationKeyHint;

            this.ShowUpsell = ShouldShowUpsell(this.IsPremium);

            this.ApplicationTitle = this.IsPremium ? Properties.Resources.App_TitlePremium : Properties.Resources.App_Title;
        }

        private void StartValidation(byte[] activationData)
        {
            //create the validation request
            var request = new ValidationRequest
            {
                PrivateData = activationData,
                InstanceId = Settings.Default.InstanceId,
                CompIdentity = SystemUtils.GetSystemHardDriveSerialNumber(),
                MachineName = Environment.MachineName,
                UserName = Environment.UserName
            };

            var client = new SupportClient();

            // The handler is attached before the call so the completion cannot be missed, and it
            // detaches itself when it runs.
            client.ValidateActivationCompleted += HandleValidateActivationCompleted;
            client.ValidateActivationAsync(request);
        }

        void HandleValidateActivationCompleted(object sender, ValidateActivationCompletedEventArgs e)
        {
            // The sender is the client created in StartValidation that raised this completion.
            var appService = (sender as SupportClient);
            appService.ValidateActivationCompleted -= HandleValidateActivationCompleted;

            // Reading e.Result throws when the call failed or was cancelled; such errors are
            // ignored, so only an explicit unsuccessful result raises the event.
            try
            {
                if (!e.Result.Success)
                {
                    OnValidateActivationFailed();
                }
            }
            catch(Exception)
            {}
        }

        private bool ShouldShowUpsell(bool isPremium)
        {
            if (isPremium)
                return false;

            // A missing or empty setting shows upsells, and so does any value other than "false"
            // in any case; for example "FALSE" hides them, while "no" shows them.
            var showUpsellSetting = ConfigurationManager.AppSettings["ShowUpsell"];
            if (string.IsNullOrEmpty(showUpsellSetting))
                return true; // default show upsells
            return !"false".Equals(showUpsellSetting, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads stored activation data, if available. Note that this method is NOT threadsafe.
        /// </summary>
        private byte[] GetActivationData()
        {
            var data = Settings.Default.PrivateActivationData;
            var signature = Settings.Default.ActivationSignature;
  
            // Both data and signature must be present and non-empty; otherwise no activation is
            // treated as stored.
            if (data != null && data.Length > 0 && signature != null && signature.Length > 0)
            {
                try
                {
                    // The signature covers the decrypted bytes, so decryption must come before
                    // verification.
                    data = ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);

                    if (VerifySignature(data, signature))
                    {
                        return data;
                    }

                }
                catch (CryptographicException) { } // Infamous "Key not found error"
                catch (OutOfMemoryException) { }
            }
            return null;
        }

        /// <summary>
        /// Verifies the data's signature with our public key.
        /// </summary>
        private static bool VerifySignature(byte[] data, byte[] signature)
        {
            // The setting holds a base64-encoded CSP key blob in the format ImportCspBlob expects.
            string publicKeyBase64 = ConfigurationManager.AppSettings["PublicActivationKey"];
            byte[] publicKey = Convert.FromBase64String(publicKeyBase64);

            using (var csp = new RSACryptoServiceProvider())
            {
                csp.ImportCspBlob(publicKey);
                // True only for an RSA signature over the SHA-1 hash of the data.
                return csp.VerifyData(data, "SHA1", signature);
            }
        }

        #endregion

    }

    #endregion


}
