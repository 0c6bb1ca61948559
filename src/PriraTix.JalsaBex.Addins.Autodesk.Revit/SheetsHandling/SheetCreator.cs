/*
 * Creates a sheet for each supported view not yet placed on any sheet, naming the sheet after the
 * view and placing the view in a viewport at the title block's center. Title block types are
 * collected once, on construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling
{
    public class SheetCreator
    {
        private readonly Document document;

        private bool isInitialized;

        private List<FamilySymbol> allTitleBlockTypes;

        public SheetCreator(Document document)
        {
            this.document = document;
            
            Initialize();
        }

        private void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            allTitleBlockTypes = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_TitleBlocks)
                .WhereElementIsElementType().ToElements().OfType<FamilySymbol>().ToList();

            isInitialized = true;
        }

        public void CreateSheetsForUnboundViews()
        {
            Initialize();

            IList<ViewSheet> allSheets = new FilteredElementCollector(document)
                .OfClass(typeof(ViewSheet))
                .Cast<ViewSheet>().ToList();

            // A view counts as unbound when no sheet's placed views contain its id.
            List<View> viewsWithoutSheets = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(View))
                .ToElements()
                .OfType<View>().Where(SheetUtils.IsViewSupported).Where(v => !allSheets.Any(s => s.GetAllPlacedViews().Contains(v.Id))).ToList();

            string titleBlockName = "CustomSized-TitleBlock_Test";
            // Sorting on the name match puts a type named CustomSized-TitleBlock_Test first,
            // ignoring case; otherwise the first collected type is used, and with no title block
            // types the method returns without creating anything.
            FamilySymbol titleBlockType = allTitleBlockTypes.OrderByDescending(tb => tb.Name.Equals(titleBlockName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            if (titleBlockType == null)
            {
                return;
            }

            using AutoRollbackTransaction t = document.StartTransaction("JalsaBex- Create Sheets For All Unbound Views");
            // All new sheets go into a single transaction that is committed once after the loop.
            foreach (View view in viewsWithoutSheets)
            {
                ViewSheet sheet = ViewSheet.Create(document, titleBlockType.Id);
                sheet.Name = view.Name;

                FamilyInstance titleBlock = SheetUtils.GetSheetTitleBlock(sheet);
                Viewport.Create(document, sheet.Id, view.Id, titleBlock.get_BoundingBox(sheet).GetCenter());
            }

            t.Commit();
        }
    }
}
