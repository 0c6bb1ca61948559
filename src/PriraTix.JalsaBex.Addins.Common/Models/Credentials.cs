using System;
using System.Security;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    /// <inheritdoc />
    /// <summary>
    /// User's credentials for login
    /// </summary>
    internal class Credentials : IDisposable
    {
        /// <summary>
        /// User's input username
        /// </summary>
        public string Username { get; }

        /// <summary>
        /// User's input password
        /// </summary>
        public SecureString Password { get; }

        /// <summary>
        /// Returns false if the password is null or empty
        /// </summary>
        public bool ContainsPassword => Password != null && Password.Length > 0;

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="username">User's input username</param>
        /// <param name="password">User's input password</param>
        public Credentials(string username, SecureString password)
        {
            Username = username;
            // Kept by reference, not copied, so disposing these credentials also disposes the
            // caller's SecureString.
            Password = password;
        }

        #region Resources memory management

        /// <summary>
        /// Dispose all Disposable object
        /// </summary>
        public void Dispose()
        {
            // Null-safe because the constructor accepts a null password. After this call
            // ContainsPassword throws, since reading Length on a disposed SecureString raises
            // ObjectDisposedException.
            Password?.Dispose();
        }

        #endregion
    }
}
