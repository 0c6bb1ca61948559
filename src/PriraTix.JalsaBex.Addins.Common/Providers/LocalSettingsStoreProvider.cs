/*
 * Computes the per-add-in folder under the user's roaming application data, nested as PriraTix,
 * JalsaBex, then the add-in's display name. The folder is not created here.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using System;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class LocalSettingsStoreProvider
    {
        public string AddinSpecificRoamingDirectoryPath { get; }

        public LocalSettingsStoreProvider(AddinReferenceBase addinReferenceBase)
        {
            var priraTixRoamingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PriraTix", "JalsaBex");
            AddinSpecificRoamingDirectoryPath = Path.Combine(priraTixRoamingPath, addinReferenceBase.DisplayName);
        }
    }
}
