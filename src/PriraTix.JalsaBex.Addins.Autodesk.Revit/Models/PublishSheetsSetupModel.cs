/*
 * Holds the sheets and file sets chosen for publishing, plus the render mode, as a Caliburn.Micro
 * change-notifying model.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    public class PublishSheetsSetupModel : PropertyChangedBase
    {
        private SheetRenderMode renderMode;

        public IList<SheetViewModel> SelectedSheets { get; set; }
        public IList<FileSetPropertyModel> SelectedFileSets { get; set; }
        /// <summary>
        /// Reads SelectedSheets on every access; the constructor's empty lists make it false until
        /// sheets are added.
        /// </summary>
        public bool HasAnySheetSelected => SelectedSheets.Any();
        public SheetRenderMode RenderMode
        {
            get => renderMode;
            // Only RenderMode raises a change notification; replacing or filling the lists does
            // not, and HasAnySheetSelected is never announced.
            set
            {
                renderMode = value;
                NotifyOfPropertyChange(nameof(RenderMode));
            }
        }

        public PublishSheetsSetupModel()
        {
            SelectedSheets = new List<SheetViewModel>();
            SelectedFileSets = new List<FileSetPropertyModel>();
        }
    }
}
