/*
 * Holds a single required user name for binding, marked for validation.
 */
using PriraTix.JalsaBex.Addins.Common.Attributes;
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class UserViewModel : ViewModel
    {
        private string userName;
        [Required]
        [ValidatableProperty]
        public string UserName
        {
            get { return userName; }
            set
            {
                // Assigning an equal value does nothing. A change is stored and reported through
                // the ViewModel overload that takes a leading true argument.
                if (userName != value)
                {
                    userName = value;
                    this.OnPropertyChanged(true, nameof(UserName));
                }
            }
        }
        public UserViewModel()
        {
        }
    }
}
