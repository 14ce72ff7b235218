namespace MindFusion.Applications.XmlViewer
{
#pragma warning disable
	using System;
	using System.IO;
	using System.Net;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using System.Windows.Forms;
	using MindFusion.Licensing;
	using MindFusion.Applications.XmlViewer;
	
	public static class Licensing
    {
        private static string serverUrl = Descriptors.StringTable.ReadString(6145);
        private static string productId = Descriptors.StringTable.ReadString(6228);
        private static string encryptionKey = Descriptors.StringTable.ReadString(6289);
        private static string encryptionIV = Descriptors.StringTable.ReadString(6378);

        /// <summary>
        /// Tries to activate the specified license key.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        public static async Task<bool> ActivateWithErrorMessage(string licenseKey, IWin32Window parent)
        {
            try
            {
                bool result = false;
                // The network call runs off the UI thread; after the await, the message boxes are
                // shown back on the caller's context with the parent window.
                await Task.Run(() => { result = Activate(licenseKey); });

                if (!result)
                {
                    MessageBox.Show(parent, Res.msgActivationError, Res.caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // WebException derives from InvalidOperationException, so server errors from
                // GetResponse arrive here as well as the exception connectServer throws; so do
                // other failures, such as a server address or key that does not parse. This text
                // is compared exactly, so any change in the server's wording falls through to the
                // general message.
                if (ex.Message == "The remote server returned an error: (404) ProductKey not found")
                {
                    MessageBox.Show(parent, Res.msgInvalidLicenseKey, Res.caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    MessageBox.Show(parent,
                                    string.Format(Res.msgGeneralActivationError, Environment.NewLine, ex.Message),
                                    Res.caption,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    return false;
                }
            }

            // True is reached only when Activate succeeded and no exception was thrown.
            return true;
        }

        /// <summary>
        /// Tries to activate the specified license key.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        public static bool Activate(string licenseKey)
        {
            bool result = connectServer(licenseKey, true, out int current, out int max, out string licensee);
            if (!result)
                return false;

            // The key is stored only after the server accepted the activation.
            SetLicenseKey(licenseKey);
            return true;
        }

        /// <summary>
        /// The current license.
        /// </summary>
        public static string LicenseKey { get; private set; }

        /// <summary>
        /// Gets whether this instance is licensed.
        /// </summary>
        /// <returns><c>true</c> if this instance is licensed; otherwise, <c>false</c>.</returns>
        public static bool IsLicensed
        {
            get
            {
                // Any validity other than InvalidKey counts as licensed.
                return LicenseManager.CheckLicense(DateTime.Now, new string[] { Descriptors.StringTable.ReadString(6104) }) != KeyValidity.InvalidKey;
            }
        }

        /// <summary>
        /// Extracts information from the specified license key.
        /// </summary>
        /// <param name="licenseKey">License key with activation information.</param>
        /// <returns>Returns True if license has been properly decoded; False otherwise.</returns>
        public static bool SetLicenseKey(string licenseKey)
        {
            LicenseManager.AddLicense(licenseKey);
            LicenseKey = licenseKey;
            return IsLicensed;
        }

        /// <summary>
        /// Retrieves information for the current activation of the license key.
        /// </summary>
        /// <returns><c>true</c> if configured. <c>false</c> otherwise.</returns>
        public static bool GetActivationInfo(out int current, out int max, out string licensee)
        {
            return connectServer(LicenseKey, false, out current, out max, out licensee);
        }

        /// <summary>
        /// Connects to the license server to activate a license or to query
        /// its activation information.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        /// <param name="activate"><c>true</c> to activate the license, <c>false</c> to only query activation information.</param>
        private static bool connectServer(string licenseKey, bool activate, out int current, out int max, out string licensee)
        {
            // These defaults remain when the reply cannot be parsed or the method returns false.
            current = -1;
            max = -1;
            licensee = null;
            // The action code is 2 when activating and 1 when only querying.
            string url = string.Format(Descriptors.StringTable.ReadString(5942), licenseKey, productId, activate ? 2 : 1);

            url = encrypt(url);

            // Base64 output can contain '+', '/' and '=', which must be escaped before the text
            // goes into a URL.
            url = Uri.EscapeDataString(url);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(Descriptors.StringTable.ReadString(5985), serverUrl, url));

            request.Headers.Add(string.Format(Descriptors.StringTable.ReadString(6004), productId));

            // A null proxy makes the request connect directly, without the system proxy settings.
            request.Proxy = null;

            request.UserAgent = Descriptors.StringTable.ReadString(6055);

            using (Stream stream = request.GetResponse().GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                string reply = reader.ReadToEnd();

                // Only the first line of the reply is used; a reply with no line break at all is
                // treated as failure.
                int end = reply.IndexOf(Environment.NewLine);

                if (end != -1)
                {
                    reply = reply.Substring(0, end);

                    // A first line without ';' is taken as an error text from the server and
                    // thrown so the caller can show it.
                    if (reply.IndexOf(';') == -1)
                        throw new InvalidOperationException(reply);

                    // The expected form is "current;max;licensee". Example: "3;5;Name" gives
                    // current 3, max 5 and licensee "Name".
                    string[] values = reply.Split(';');
                    if (values.Length != 3)
                        return false;

                    bool succ = int.TryParse(values[0], out current);
                    succ = succ && int.TryParse(values[1], out max);
                    if (!succ)
                        return false;

                    licensee = values[2];
                    return true;
                }
            }

            return false;
        }

        private static string encrypt(string str)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = System.Convert.FromBase64String(encryptionKey);
                aes.IV = System.Convert.FromBase64String(encryptionIV);

                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream outputStream = new MemoryStream())
                using (CryptoStream cryptStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer flushes the CryptoStream and writes the final padded
                    // block; reading the MemoryStream before that would give incomplete
                    // ciphertext.
                    using (StreamWriter writer = new StreamWriter(cryptStream))
                    {
                        writer.Write(str);
                    }
                    return System.Convert.ToBase64String(outputStream.ToArray());
                }
            }
        }
    }
#pragma warning restore
}
