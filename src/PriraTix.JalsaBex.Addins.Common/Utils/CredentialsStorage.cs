/*
 * Stores the login user name and password as one generic Windows credential under a fixed target,
 * persisted for the local computer, through the CredentialManagement library. When no credential
 * exists, or saving one fails, the user name falls back to the LastUsername application setting.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using System.Windows;
using Credential = CredentialManagement.Credential;

namespace PriraTix.JalsaBex.Addins.Common.Utils
{
	class CredentialsStorage
    {
		private const string CREDSET_TARGET_NAME = "PriraTix/JalsaBex";

		public static Credentials Get()
		{
			Credentials credentials = null;	
			using (var cred = new Credential{ Target = CREDSET_TARGET_NAME })
			{
				if (!cred.Exists())
				{
					// With no stored credential, only the last user name from settings is
					// returned, with a null password.
					credentials = new Credentials(Properties.Settings.Default.LastUsername, null);
				}
				else
				{
					// If the credential exists but fails to load, Get returns null.
					if (cred.Load())
					{
						// The password is copied, so the caller owns a separate SecureString.
						credentials = new Credentials(cred.Username, cred.SecurePassword.Copy());
					}
				}
			}

			return credentials;
		}

		public static string GetUsername()
		{
			using (var cred = new Credential() { Target = CREDSET_TARGET_NAME })
			{
				return cred.Exists() && cred.Load() ? cred.Username : Properties.Settings.Default.LastUsername;
			}
		}

		public static void Save(string username)
		{
			// Stores the user name with an empty password.
			Save(username, new System.Security.SecureString());
		}

		public static void Save(string username, System.Security.SecureString password)
		{
			var credential = new Credential
			{
				Username = username,
				SecurePassword = password.Copy(),
				Target = CREDSET_TARGET_NAME,
				Type = CredentialManagement.CredentialType.Generic,
				PersistanceType = CredentialManagement.PersistanceType.LocalComputer
			};

			using (var cred = credential)
			{
				// In case the autosave fails we save the last username in the settings
				// so we can at least fill the settings in the login control
				if (!cred.Save())
				{
					Properties.Settings.Default.LastUsername = username;
					Properties.Settings.Default.Save();
				}
			}
		}

		public static void Clear()
		{
			var credental = new Credential { Target = CREDSET_TARGET_NAME };
			
			if (credental.Exists())
			{
				// Only the credential is removed; LastUsername in settings is left as it is.
				credental.Delete();
			}
		}

	}
}
