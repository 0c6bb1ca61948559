/*
 * Backs the IFC publish-settings dialog by exposing an IFCExportConfiguration through bindable
 * properties. Flags and file names write straight through to the configuration. Version, phase,
 * space boundaries and tessellation detail are shown as attribute objects taken from fixed lists
 * built in the constructor, and they map to and from the configuration's raw values. Two browse
 * commands open file pickers for user-defined property sets and parameter mapping tables.
 * OkCommand marks the dialog as accepted so the caller can adopt the edited configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Microsoft.Win32;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class PublishSettingsViewModel : ViewModel
    {
        public ICommand BrowseMappingTableCommand { get; }
        public ICommand BrowsePropertySetsCommand { get; }

        
        public bool ExportSchedulesAsPsets
        {
            get => IfcExportConfiguration.ExportSchedulesAsPsets;
            set
            {
                IfcExportConfiguration.ExportSchedulesAsPsets = value;
                OnPropertyChanged(nameof(ExportSchedulesAsPsets));
            }
        }

        public bool ExportSpecificSchedules
        {
            // A null ExportSpecificSchedules reads as false.
            get => IfcExportConfiguration.ExportSpecificSchedules ?? false;
            set
            {
                IfcExportConfiguration.ExportSpecificSchedules = value;
                // Turning specific schedules on also turns schedule export on through its
                // notifying setter. Turning it off leaves ExportSchedulesAsPsets as it was.
                if (value)
                    ExportSchedulesAsPsets = true;
            }
        }

        public string ExportUserDefinedParameterMappingFileName
        {
            get => IfcExportConfiguration.ExportUserDefinedParameterMappingFileName;
            set
            {
                IfcExportConfiguration.ExportUserDefinedParameterMappingFileName = value;
                OnPropertyChanged(nameof(ExportUserDefinedParameterMappingFileName));
            }
        }

        public string ExportUserDefinedPsetsFileName
        {
            get => IfcExportConfiguration.ExportUserDefinedPsetsFileName;
            set
            {
                IfcExportConfiguration.ExportUserDefinedPsetsFileName = value;
                OnPropertyChanged(nameof(ExportUserDefinedPsetsFileName));
            }
        }

        /// <summary>
        /// Holds the configuration passed to the constructor, and every setter here writes into it.
        /// </summary>
        public IFCExportConfiguration IfcExportConfiguration { get; }
        public IList<IFCFileFormat> FileTypes { get; }

        public IFCVersionAttributes IfcVersion
        {
            // First throws InvalidOperationException when the configuration holds a version
            // missing from IfcVersions. The publish defaults use IFC2x3CV2, which is listed.
            get => IfcVersions.First(ver => ver.Version == IfcExportConfiguration.IFCVersion);
            set => IfcExportConfiguration.IFCVersion = value.Version;
        }

        public IList<IFCVersionAttributes> IfcVersions { get; }

        public LevelOfDetailAttributes LevelOfDetail
        {
            // Matching uses exact double equality, so a tessellation value other than 0.25, 0.5,
            // 0.75 or 1 finds no entry and First throws.
            get => LevelsOfDetail.First(level =>
                level.TessellationLevelOfDetail == IfcExportConfiguration.TessellationLevelOfDetail);
            set => IfcExportConfiguration.TessellationLevelOfDetail = value.TessellationLevelOfDetail;
        }

        public IList<LevelOfDetailAttributes> LevelsOfDetail { get; }

        public ICommand OkCommand { get; }

        public IFCPhaseAttributes Phase
        {
            // An ActivePhaseId of InvalidElementId matches the first entry of Phases, which the
            // constructor adds for the no-phase case.
            get => Phases.First(phase => phase.PhaseId == IfcExportConfiguration.ActivePhaseId);
            set => IfcExportConfiguration.ActivePhaseId = value.PhaseId;
        }

        public IList<IFCPhaseAttributes> Phases { get; }

        public IFCSpaceBoundariesAttributes SpaceBoundariesLevel
        {
            // Only levels 0, 1 and 2 are listed, so any other SpaceBoundaries value makes First
            // throw.
            get => SpaceBoundariesLevels.First(boundary => boundary.Level == IfcExportConfiguration.SpaceBoundaries);
            set => IfcExportConfiguration.SpaceBoundaries = value.Level;
        }

        public IList<IFCSpaceBoundariesAttributes> SpaceBoundariesLevels { get; }
        

        public PublishSettingsViewModel(IFCExportConfiguration configuration,
            Document document)
        {
            IfcExportConfiguration = configuration;

            // OkCommand only sets DialogResult. The caller reads it after ShowDialog to decide
            // whether to keep the edited configuration.
            OkCommand = new RelayCommand(() => { DialogResult = true; });
            // Each browse button is enabled only while its matching user-defined export flag is on
            // in the configuration.
            BrowsePropertySetsCommand = new RelayCommand(BrowsePropertySets,
                _ => IfcExportConfiguration.ExportUserDefinedPsets);
            BrowseMappingTableCommand = new RelayCommand(BrowseMappingTable,
                _ => IfcExportConfiguration.ExportUserDefinedParameterMapping);

            IfcVersions = new List<IFCVersionAttributes>
            {
                new IFCVersionAttributes(IFCVersion.IFC2x2),
                new IFCVersionAttributes(IFCVersion.IFC2x3),
                new IFCVersionAttributes(IFCVersion.IFC2x3CV2),
                new IFCVersionAttributes(IFCVersion.IFCBCA),
                new IFCVersionAttributes(IFCVersion.IFC2x3BFM),
                new IFCVersionAttributes(IFCVersion.IFC2x3FM),
                new IFCVersionAttributes(IFCVersion.IFC4RV),
                new IFCVersionAttributes(IFCVersion.IFC4DTV)
            };

            FileTypes = new List<IFCFileFormat>
            {
                IFCFileFormat.IFC,
                IFCFileFormat.IFCXML,
                IFCFileFormat.IFCXMLZIP,
                IFCFileFormat.IFCZIP,
            };

            PhaseArray phaseArray = document.Phases;
            // The InvalidElementId entry comes first so a view without a usable phase still has a
            // selectable item. It is followed by one entry per document phase, in the order
            // PhaseArray yields them.
            Phases = new List<IFCPhaseAttributes> { new IFCPhaseAttributes(ElementId.InvalidElementId, document) };
            foreach (Phase phase in phaseArray)
            {
                Phases.Add(new IFCPhaseAttributes(phase.Id, document));
            }

            SpaceBoundariesLevels = new List<IFCSpaceBoundariesAttributes>
            {
                new IFCSpaceBoundariesAttributes(0),
                new IFCSpaceBoundariesAttributes(1),
                new IFCSpaceBoundariesAttributes(2)
            };

            LevelsOfDetail = new List<LevelOfDetailAttributes>
            {
                new LevelOfDetailAttributes(0.25),
                new LevelOfDetailAttributes(0.5),
                new LevelOfDetailAttributes(0.75),
                new LevelOfDetailAttributes(1)
            };
        }

        private void BrowseMappingTable()
        {
            OpenFileDialog saveOpenFileDialog1 = new OpenFileDialog
            {
                DefaultExt = ".txt",
                Filter = IFCExporterUIOverride_Resources.UserDefinedParameterMappingTable + "|*.txt"
            };
            // When a name is already stored, the dialog opens in its folder if that folder exists,
            // and it preselects the name only if the file itself exists. A stored path whose
            // folder exists but whose file does not presets just the folder.
            if (!string.IsNullOrWhiteSpace(ExportUserDefinedParameterMappingFileName))
            {
                String dir = Path.GetDirectoryName(ExportUserDefinedParameterMappingFileName);
                if (Directory.Exists(dir))
                    saveOpenFileDialog1.InitialDirectory = dir;

                if (File.Exists(ExportUserDefinedParameterMappingFileName))
                    saveOpenFileDialog1.FileName = Path.GetFileName(ExportUserDefinedParameterMappingFileName);
            }

            bool? result = saveOpenFileDialog1.ShowDialog();
            // ShowDialog returns false or null on cancel, which leaves the stored name unchanged.
            if (result.HasValue && result.Value)
                ExportUserDefinedParameterMappingFileName = saveOpenFileDialog1.FileName;
        }

        private void BrowsePropertySets()
        {
            OpenFileDialog saveOpenFileDialog1 = new OpenFileDialog
            {
                DefaultExt = ".txt",
                Filter = IFCExporterUIOverride_Resources.UserDefinedParameterSets + "|*.txt"
            };
            // Presets the dialog as BrowseMappingTable does, here for the property sets file name.
            if (!string.IsNullOrWhiteSpace(ExportUserDefinedPsetsFileName))
            {
                String dir = Path.GetDirectoryName(ExportUserDefinedPsetsFileName);
                if (Directory.Exists(dir))
                    saveOpenFileDialog1.InitialDirectory = dir;

                if (File.Exists(ExportUserDefinedPsetsFileName))
                    saveOpenFileDialog1.FileName = Path.GetFileName(ExportUserDefinedPsetsFileName);
            }

            bool? result = saveOpenFileDialog1.ShowDialog();
            if (result.HasValue && result.Value)
                ExportUserDefinedPsetsFileName = saveOpenFileDialog1.FileName;
        }
	}
}
