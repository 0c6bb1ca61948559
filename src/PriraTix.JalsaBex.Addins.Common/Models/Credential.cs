/*
 * Username and password tied to the key they are stored under. ContainsPassword is false for a
 * null or empty password, and only IsLegacyClient can change after construction.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class Credential
    {
        public string Username { get; }
        public string Password { get; }

        public string StorageKey { get; }

        public bool ContainsPassword => !string.IsNullOrEmpty(Password);

        public Credential(string storageKey, string username, string password)
        {
            StorageKey = storageKey;
            Username = username;
            Password = password;
        }

        public bool IsLegacyClient { get; set; }
    }
}
