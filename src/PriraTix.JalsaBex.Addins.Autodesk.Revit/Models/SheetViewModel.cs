/*
 * Wraps one Revit sheet for a bound selection list, copying its name and number at construction
 * and carrying the paper settings SheetsPdfPrinter uses to print it.
 */
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting;
using JalsaBex.Common.Guards;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Autodesk.Revit.DB;
using Caliburn.Micro;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    public class SheetViewModel : PropertyChangedBase
    {
        private bool isChecked;
        private bool sheetExistingAssociationsMatchesCurrentFileSets;

        public ViewSheet Sheet { get; }
        public string Name { get; set; }
        public string SheetNumber { get; set; }
        public List<int> AssociatedFileSets { get; set; }
        /// <summary>
        /// Example: sheet number A101 and name Plan give "A101 - Plan"; SheetsPdfPrinter builds the
        /// PDF file name from this text.
        /// </summary>
        public string DisplayName => SheetNumber + " - " + Name;

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                NotifyOfPropertyChange(nameof(IsChecked));
            }
        }

        public bool SheetExistingAssociationsMatchesCurrentFileSets
        {
            get => sheetExistingAssociationsMatchesCurrentFileSets;
            set
            {
                sheetExistingAssociationsMatchesCurrentFileSets = value;
                NotifyOfPropertyChange(nameof(SheetExistingAssociationsMatchesCurrentFileSets));
            }
        }

        public List<Project2DSheetInstanceInput> SheetInstances { get; set; }

        public PaperSettings PaperSettings { get; }

        /// <summary>
        /// Leaves Sheet, PaperSettings and AssociatedFileSets null, while
        /// SheetsPdfPrinter.PrintSheet reads both Sheet and PaperSettings.
        /// </summary>
        public SheetViewModel() { }// for json serialisation

        /// <summary>
        /// Name and SheetNumber are copied once, so a later rename of the sheet is not reflected
        /// here; AssociatedFileSets starts empty.
        /// </summary>
        public SheetViewModel(ViewSheet sheet, PaperSettings paperSettings)
        {
            ThrowIf.Argument.IsNull(() => sheet);
            ThrowIf.Argument.IsNull(() => paperSettings);

            Sheet = sheet;
            Name = sheet.Name;
            SheetNumber = sheet.SheetNumber;
            PaperSettings = paperSettings;
            AssociatedFileSets = new List<int>();
        }
    }
}
