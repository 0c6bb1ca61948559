/*
 * Before a document is saved, saved as or synchronized with central, this can delete clash sphere
 * family instances from the model. Initialize keeps the UIApplication in a static field and
 * attaches one handler to all three events. Later calls return at once, so the handler is attached
 * only once. On each event the handler resolves the current user through the IoC container and
 * reads the ExcludeSpheresFromModelOnSave setting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using System;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
    public static class DocumentSavingHelper
    {
        private static UIApplication _uiApplication;
        private static UserApiModel CurrentUser => IocContainer.Instance.Resolve<ICurrentUserProvider>().GetCurrentUserModel();
        
        public static void Initialize(UIApplication uiApp)
        {
            if (_uiApplication != null)
            {
                return;
            }
            _uiApplication = uiApp;
            uiApp.Application.DocumentSaving += HandleBeforeSave;
            uiApp.Application.DocumentSavingAs += HandleBeforeSave;
            uiApp.Application.DocumentSynchronizingWithCentral += HandleBeforeSave;
        }

        private static void HandleBeforeSave(object sender, RevitAPIPreDocEventArgs e)
        {
            try
            {
                // With no current user the setting counts as false, so nothing is deleted.
                var deleteSpheresFromModelOnSave = CurrentUser?.UserAddinSettings.ExcludeSpheresFromModelOnSave ?? false;
                if (!deleteSpheresFromModelOnSave)
                {
                    return;
                }

                var instancesOfClashes = ClashSphereVisibilityHelper.GetFamilyInstancesOfClashes(_uiApplication);
                if (instancesOfClashes.Count == 0)
                {
                    return;
                }

                // In workshared models, RevitHelpers.RemoveUnownedInstancesFromList trims the list
                // before deletion.
                if (_uiApplication.ActiveUIDocument.Document.IsWorkshared)
                {
                    RevitHelpers.RemoveUnownedInstancesFromList(_uiApplication, instancesOfClashes);
                }

                ClashSphereVisibilityHelper.DeleteSpheres(_uiApplication, instancesOfClashes);
            }
            catch (Exception)
            {
            }

        }
    }
}
