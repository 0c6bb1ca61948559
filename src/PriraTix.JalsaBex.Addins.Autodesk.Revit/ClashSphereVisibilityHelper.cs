/*
 * Shows, finds and deletes clash sphere family instances in the active Revit document. Most
 * methods build a SphereCreator, call Prepare, do their work and then call Complete. Creation
 * happens inside a transaction on TargetDocument that is committed through
 * SphereCreator.CommitTransaction. Each non-null sphere is registered under its definition key in
 * the shared CreatedClashSpheres singleton. Issue view models are flagged IsClashShown once
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SphereGeneration;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

internal static class ClashSphereVisibilityHelper
{
    public static void ShowClashSpheres(UIApplication uiApplication, List<IssueViewModel> issues, IProgress<ReportProgress> reportProgress)
    {
        var sphereCreator = CreateSphereCreator(uiApplication);
        sphereCreator.Prepare();

        using (var transaction = new Transaction(sphereCreator.TargetDocument))
        {
            transaction.Start("Show all clash spheres");

            // A double so the percentage below divides as floating point: with 4 issues the
            // reports read 0, 25, 50 and 75 percent. The last report is sent before the last issue
            // is processed. An empty list skips the loop, so no division by zero occurs.
            double sphereCounter = 0;
            var issuesWithClash = issues.Where(x => x.HasClash).ToList();
            foreach (var issueViewModel in issuesWithClash)
            {
                reportProgress.Report(new ReportProgress
                {
                    CurrentStep = string.Format(Resources.ClashSphereVisibilityHelper_ShowClashSpheres_CreatingStep, sphereCounter + 1, issuesWithClash.Count),
                    ProgressPercentage = (int)((sphereCounter / issuesWithClash.Count) * 100)
                });

                ShowClashSpheresInternal(issueViewModel, sphereCreator, transaction);
                sphereCounter++;
            }

            // One commit covers the spheres of every issue.
            SphereCreator.CommitTransaction(transaction);
        }

        sphereCreator.Complete();
        
        // Selects every instance the shared registry returns, not only those created by this call.
        var elementIds = CreatedClashSpheres.Instance.GetAllInstances().Select(x => x.Id).ToList();
        uiApplication.ActiveUIDocument.Selection.SetElementIds(elementIds);

    }

    public static void ShowClashSphere(UIApplication uiApplication, IssueViewModel issueVm)
    {
        var sphereCreator = CreateSphereCreator(uiApplication);
        sphereCreator.Prepare();

        IEnumerable<FamilyInstance> newSpheres;
        using (var transaction = new Transaction(sphereCreator.TargetDocument))
        {
            transaction.Start("Show a clash sphere");
            newSpheres = ShowClashSpheresInternal(issueVm, sphereCreator, transaction);
            SphereCreator.CommitTransaction(transaction);
        }

        sphereCreator.Complete();

        // When nothing was created or updated, the current selection is left as it was.
        if (newSpheres.Any())
        {
            var insanceIds = newSpheres.Select(i => i.Id).ToList();
            uiApplication.ActiveUIDocument.Selection.SetElementIds(insanceIds);
        }
    }

    public static void ShowNewManualClashSphere(UIApplication uiApplication, ManualLocation manualLocation)
    {
        var sphereCreator = CreateSphereCreator(uiApplication);
        sphereCreator.Prepare();

        using (var transaction = new Transaction(sphereCreator.TargetDocument))
        {
            transaction.Start("Show a clash sphere");
            CreateSphereFromManualLocation(manualLocation, sphereCreator, transaction);
            SphereCreator.CommitTransaction(transaction);
        }

        sphereCreator.Complete();
    }

    /// <summary>
    /// Finds the clash sphere family instances already present in the document.
    /// </summary>
    public static List<FamilyInstance> GetFamilyInstancesOfClashes(UIApplication uiApplication)
    {
        var sphereCreator = CreateSphereCreator(uiApplication);
        sphereCreator.Prepare();

        var listOfClashesFamilyInstances = sphereCreator.SphereFamily.FindAllFamilyInstances();
        sphereCreator.Complete();

        return listOfClashesFamilyInstances;
    }

    /// <summary>
    /// Works directly on the active document without a SphereCreator, committing with a plain
    /// Commit.
    /// </summary>
    public static void DeleteSpheres(UIApplication uiApplication, List<FamilyInstance> listOfClashesFamilyInstances)
    {
        var childElementIds = listOfClashesFamilyInstances.Select(x => x.Id).ToList();
        using (var transaction = new Transaction(uiApplication.ActiveUIDocument.Document))
        {
            transaction.Start(nameof(DeleteSpheres));
            uiApplication.ActiveUIDocument.Document.Delete(childElementIds);
            transaction.Commit();
        }
    }

    public static void DeleteAllSpheres(UIApplication uiApplication)
    {
        var sphereCreator = CreateSphereCreator(uiApplication);
        sphereCreator.Prepare();

        // Instances are collected after Prepare and before the transaction opens; Complete runs
        // only after the deletion is committed.
        var elementsToDelete = sphereCreator.SphereFamily.FindAllInstances();
        using (var transaction = new Transaction(uiApplication.ActiveUIDocument.Document))
        {
            transaction.Start(nameof(DeleteAllSpheres));
            uiApplication.ActiveUIDocument.Document.Delete(elementsToDelete);
            transaction.Commit();
        }

        sphereCreator.Complete();
    }

    private static SphereCreator CreateSphereCreator(UIApplication uiApplication)
    {
        // Every helper except ShowArbitrarySphere places spheres relative to the survey point.
        return new SphereCreator(uiApplication, new SphereCreatorSettings { UseSurveyPoint = true });
    }

    private static void CreateSphereFromManualLocation(ManualLocation manualLocation, SphereCreator sphereCreator, Transaction transaction)
    {
        // Only the definition whose key equals the viewpoint id string is built; IsClashShown is
        // still set when none matches.
        foreach (var sphereDefinition in ClashSphereDefinition.CreateFromIssue(manualLocation.IssueViewModel).Where(s => s.Key == manualLocation.Viewpoint.Id.ToString()))
        {
            var sphere = sphereCreator.CreateOrUpdateSphere(sphereDefinition, transaction);
            if (sphere != null)
            {
                CreatedClashSpheres.Instance.RegisterClashSphere(sphereDefinition.Key, sphere);
            }
        }

        manualLocation.IssueViewModel.IsClashShown = true;
    }

    private static List<FamilyInstance> ShowClashSpheresInternal(IssueViewModel issueVm, SphereCreator sphereCreator, Transaction transaction)
    {
        var spheres = ClashSphereDefinition.CreateFromIssue(issueVm);

        var returnList = new List<FamilyInstance>();
        foreach (var sphereDefinition in spheres)
        {
            var sphere = sphereCreator.CreateOrUpdateSphere(sphereDefinition, transaction);
            // Null results are skipped, so they are neither registered nor returned.
            if (sphere != null)
            {
                CreatedClashSpheres.Instance.RegisterClashSphere(sphereDefinition.Key, sphere);
                returnList.Add(sphere);
            }
        }

        issueVm.IsClashShown = true;

        return returnList;
    }

    /// <summary>
    /// Uses the internal origin instead of the survey point and calls the overload without a
    /// transaction, so no transaction is opened here.
    /// </summary>
    public static FamilyInstance ShowArbitrarySphere(UIApplication uiApplication, ClashSphereDefinition definition)
    {
        var sphereCreator = new SphereCreator(uiApplication, new SphereCreatorSettings { UseSurveyPoint = false });
        sphereCreator.Prepare();

        var sphereFamilyInstance = sphereCreator.CreateOrUpdateSphere(definition);
        
        sphereCreator.Complete();

        CreatedClashSpheres.Instance.RegisterClashSphere(definition.Key, sphereFamilyInstance);
        
        return sphereFamilyInstance;
    }
}
