namespace VALMEBEX.Client.Registration
{
    /// <summary>
    /// Provides data about registration activation.
    /// </summary>
    public class ActivationResult
    {
        /// <summary>
        /// Indicates whether activation was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
		/// Gets or sets message text or activation.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
        /// Gets or sets private data to include in the license file.
        /// </summary>
        public byte[] PrivateData { get; set; }

        /// <summary>
        /// Gets or sets a code signing signature for the private data.
        /// </summary>
        public byte[] Signature { get; set; }

        /// <summary>
        /// Gets or sets a registration key hint.
        /// </summary>
        public string RegistrationKeyHint { get; set; }
    }
}
