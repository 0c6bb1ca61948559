/*
 * Holds one selectable view entry. Group, Id, Name, Selected and ShowWarning raise property-change
 * notifications so bindings update. ViewObject, GroupOrder and WasInitiallyOpen are plain
 * auto-properties that raise nothing.
 */
using System.Runtime.CompilerServices;
using AsyncAwaitBestPractices.MVVM;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Caliburn.Micro;
using Action = System.Action;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ViewViewModel : ViewModel
    {
        private string group;
        private string id;
        private string name;
        private bool   selected;
        private bool   showWarning;
        
        public string Group
        {
            get => group;
            set
            {
                group = value; 
                OnPropertyChanged(nameof(Group));
            }
        }

        public string Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, even when the value is unchanged, because
        /// nothing compares the new value with the old one.
        /// </summary>
        public bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public object ViewObject { get; set; }
        
        public int GroupOrder { get; set; }

        public bool ShowWarning
        {
            get => showWarning;
            set
            {
                showWarning = value;
                // The name is a string literal rather than nameof, so renaming the property
                // requires updating this text by hand.
                OnPropertyChanged("ShowWarning");
            }
        }

        public bool WasInitiallyOpen { get; set; }
    }
}
