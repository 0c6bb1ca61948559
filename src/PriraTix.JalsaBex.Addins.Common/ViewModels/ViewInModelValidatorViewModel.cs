/*
 * Exposes four on/off checks as bindable options and copies them to and from a stored options
 * record. LoadOptions reads the record through ViewInModelDebuggerFile into the properties, and
 * SaveOptions writes them back. Notifications go through the base OnPropertyChanged without a
 * modification flag, so IsModified is not set.
 */
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Caliburn.Micro;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ViewInModelValidatorViewModel : ViewModel
    {
        #region Propriétés
				/// <summary>
				/// All four options start as true, and the view shows these values until
				/// LoadOptions replaces them.
				/// </summary>
				private bool checkViewpointNullState = true;
        public bool CheckViewpointNullState
        {
            get => checkViewpointNullState;
	        set
	        {
		        // Equal values are skipped to avoid the notification and the command requery that
		        // the base OnPropertyChanged triggers.
		        if (checkViewpointNullState == value)
			        return;
		        checkViewpointNullState = value;
		        OnPropertyChanged(nameof(CheckViewpointNullState));
	        }
        }

		private bool checkViewType = true;
        public bool CheckViewType
        {
            get => checkViewType;
	        set
	        {
		        if (checkViewType == value)
			        return;
		        checkViewType = value;
		        OnPropertyChanged(nameof(CheckViewType));
	        }
        }

				private bool checkDocumentIsOpen = true;
        public bool CheckDocumentIsOpen
        {
            get => checkDocumentIsOpen;
	        set
	        {
		        if (checkDocumentIsOpen == value)
			        return;
		        checkDocumentIsOpen = value;
		        OnPropertyChanged(nameof(CheckDocumentIsOpen));
	        }
        }

		private bool checkCameraInformation = true;
        public bool CheckCameraInformation
        {
            get => checkCameraInformation;
	        set
	        {
		        if (checkCameraInformation == value)
			        return;
		        checkCameraInformation = value;
		        OnPropertyChanged(nameof(CheckCameraInformation));
	        }
        }

		#endregion Propriétés

        #region Méthodes publiques
        public void LoadOptions()
        {
	        // The values are assigned through the setters, so only options that differ from the
	        // current ones raise notifications.
	        var options = ViewInModelDebuggerFile.Read();
	        CheckCameraInformation = options.CheckCameraInformation;
	        CheckDocumentIsOpen = options.CheckDocumentIsOpen;
	        CheckViewType = options.CheckViewType;
	        // The stored field is named CheckNullState and maps to CheckViewpointNullState here
	        // and in SaveOptions.
	        CheckViewpointNullState = options.CheckNullState;

        }

        public void SaveOptions()
        {
	        // Builds a fresh options record from the current property values and hands it to the
	        // file writer.
	        ViewInModelDebuggerFile.Write(new ViewpointDebuggerOptions()
	        {
		        CheckCameraInformation = CheckCameraInformation,
		        CheckDocumentIsOpen = CheckDocumentIsOpen,
		        CheckNullState = CheckViewpointNullState,
		        CheckViewType = CheckViewType,
	        });
        }
        #endregion Méthodes publiques
    }
}
