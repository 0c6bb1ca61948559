using System;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Logical representation of a error panel.
    /// </summary>
    public class ErrorPanelViewModel : ViewModel
    {
        #region Private/Protected Fields

        private Exception exception;
        private string title;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the exception object attached to the error.
        /// </summary>
        public Exception Exception
        {
            get => exception;
            set
            {
                // Exception does not overload ==, so this compares references: assigning a
                // different exception with the same message still notifies.
                if (value == exception)
                {
                    return;
                }

                exception = value;
                NotifyOfPropertyChange(nameof(Exception));
            }
        }

        /// <summary>
        /// Gets or sets the title of the error.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                // String == compares contents, so reassigning an equal title raises no change
                // notification.
                if (value == title)
                {
                    return;
                }
                title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        #endregion
    }
}
