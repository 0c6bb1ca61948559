/*
 * Adds an extension so any IProgress<ReportProgress> can announce a new step name through its
 * Report method.
 */
using System;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Extensions
{
    public static class ProgressExtensions
    {
        public static void ChangeCurrentStep(this IProgress<ReportProgress> source, string step)
        { 
            // Each call reports a new object with only CurrentStep set.
            source.Report(new ReportProgress()
            {
                CurrentStep = step
            });
        }
    }
}
