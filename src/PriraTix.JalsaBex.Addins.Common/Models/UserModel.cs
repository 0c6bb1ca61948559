/*
 * Wraps an optional User and derives its id, email and name text for display. When no user is
 * held, each text property returns Resources.NotSet and Id returns -1.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class UserModel : INotifiableEntity
    {
        private readonly User user;

        /// <summary>
        /// Never null despite int?: a missing user yields -1.
        /// </summary>
        public int? Id => user?.Id ?? -1;

        public string Email => user?.Email ?? Resources.NotSet;

        public string ConcatenateNameAndEmail
        {
            get
            {
                if (user == null) return Resources.NotSet;

                // Email falls back to Resources.NotSet when the user's email is null.
                return $"{user.FirstName} {user.LastName} ({Email})";
            }
        }

        /// <summary>
        /// Leaves user null, so every property uses its fallback value.
        /// </summary>
        public UserModel()
        {

        }

        public UserModel(User user)
        {
            this.user = user;
        }

        public string DisplayName
        {
            get
            {
                if (user == null) return Resources.NotSet;

                return $"{user.FirstName} {user.LastName}";
            }
        }
        public string FullName
        {
            get { return ConcatenateNameAndEmail; }
        }

        public string SearchName => ConcatenateNameAndEmail;
    }
}
