/*
 * Lets a settings dialog edit an IfcExportConfiguration through data binding. The value properties
 * keep no copies of their own: they read and write the configuration directly. The selection
 * properties translate between configuration values and lists of wrapper objects that the
 * constructor builds once. Of the three commands, OK only flags the dialog result, and the two
 * browse commands open a file picker seeded from the current path and write the chosen file back
 * into the configuration. Because the configuration is the shared state, changes made to it
 * elsewhere appear on the next read.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    using global::Autodesk.Revit.DB;
    using global::Autodesk.Revit.DB.IFC;
    using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
    using PriraTix.JalsaBex.Addins.Common.ViewModels;
    using Microsoft.Win32;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    public class PublishIfcSettingsViewModel : ViewModel
    {
        public ICommand BrowseMappingTableCommand { get; }
        public ICommand BrowsePropertySetsCommand { get; }
        public bool ExportSchedulesAsPsets
        {
            get
            {
                return IfcExportConfiguration.ExportSchedulesAsPsets;
            }
            set
            {
                IfcExportConfiguration.ExportSchedulesAsPsets = value;
                OnPropertyChanged(nameof(ExportSchedulesAsPsets));
            }
        }
        public bool ExportSpecificSchedules
        {
            get
            {
                // The configuration holds a nullable flag, and null is shown as unchecked.
                return IfcExportConfiguration.ExportSpecificSchedules ?? false;
            }
            set
            {
                IfcExportConfiguration.ExportSpecificSchedules = value;
                // Turning specific schedules on also forces ExportSchedulesAsPsets on, and that
                // setter raises its own change notification. Turning it off leaves
                // ExportSchedulesAsPsets as it was, and no notification is raised for
                // ExportSpecificSchedules itself.
                if (value)
                {
                    ExportSchedulesAsPsets = true;
                }
            }
        }
        public string ExportUserDefinedParameterMappingFileName
        {
            get
            {
                return IfcExportConfiguration.ExportUserDefinedParameterMappingFileName;
            }
            set
            {
                IfcExportConfiguration.ExportUserDefinedParameterMappingFileName = value;
                OnPropertyChanged(nameof(ExportUserDefinedParameterMappingFileName));
            }
        }
        public string ExportUserDefinedPsetsFileName
        {
            get
            {
                return IfcExportConfiguration.ExportUserDefinedPsetsFileName;
            }
            set
            {
                IfcExportConfiguration.ExportUserDefinedPsetsFileName = value;
                OnPropertyChanged(nameof(ExportUserDefinedPsetsFileName));
            }
        }
        public IfcExportConfiguration IfcExportConfiguration { get; }
        public IList<IFCFileFormat> FileTypes { get; }
        public IfcVersionAttributes IfcVersion
        {
            get
            {
                // First throws InvalidOperationException unless the configured version is one of
                // the nine entries in IfcVersions.
                return IfcVersions.First(ver => ver.Version == IfcExportConfiguration.IFCVersion);
            }
            set
            {
                // Only the enum value is stored, and no change notification is raised.
                IfcExportConfiguration.IFCVersion = value.Version;
            }
        }
        public IList<IfcVersionAttributes> IfcVersions { get; }
        public LevelOfDetailAttributes LevelOfDetail
        {
            get
            {
                // The match uses exact double equality against 0.25, 0.5, 0.75 and 1.0, which are
                // exactly representable in binary. A configured 0.5 therefore finds its entry, but
                // any other value makes First throw.
                return LevelsOfDetail.First(level => level.TessellationLevelOfDetail == IfcExportConfiguration.TessellationLevelOfDetail);
            }
            set
            {
                IfcExportConfiguration.TessellationLevelOfDetail = value.TessellationLevelOfDetail;
            }
        }
        public IList<LevelOfDetailAttributes> LevelsOfDetail { get; }
        public ICommand OkCommand { get; }
        public IfcPhaseAttributes Phase
        {
            get
            {
                // Because Phases begins with an InvalidElementId entry, a configuration whose
                // ActivePhaseId is InvalidElementId selects that first entry.
                return Phases.First(phase => phase.PhaseId == IfcExportConfiguration.ActivePhaseId);
            }
            set
            {
                IfcExportConfiguration.ActivePhaseId = value.PhaseId;
            }
        }
        public IList<IfcPhaseAttributes> Phases { get; }
        public IfcSpaceBoundariesAttributes SpaceBoundariesLevel
        {
            get
            {
                // The configured value must be 0, 1 or 2, the only levels built in the
                // constructor; any other value makes First throw.
                return SpaceBoundariesLevels.First(boundary => boundary.Level == IfcExportConfiguration.SpaceBoundaries);
            }
            set
            {
                IfcExportConfiguration.SpaceBoundaries = value.Level;
            }
        }
        public IList<IfcSpaceBoundariesAttributes> SpaceBoundariesLevels { get; }
        public PublishIfcSettingsViewModel(IfcExportConfiguration configuration, Document document)
        {
            IfcExportConfiguration = configuration;

            // The command only sets DialogResult and does no validation of the settings.
            OkCommand = new RelayCommand(() =>
            {
                DialogResult = true;
            });
            // The can-execute predicate reads the configuration flag each time it is queried, so
            // browsing is allowed only while user-defined property sets are enabled.
            BrowsePropertySetsCommand = new RelayCommand(
                BrowsePropertySets,
                o => IfcExportConfiguration.ExportUserDefinedPsets);
            // This command is gated the same way, on the parameter-mapping flag.
            BrowseMappingTableCommand = new RelayCommand(
                BrowseMappingTable,
                o => IfcExportConfiguration.ExportUserDefinedParameterMapping);

            IfcVersions = new List<IfcVersionAttributes> {
                new IfcVersionAttributes( IFCVersion.IFC2x2 ),
                new IfcVersionAttributes( IFCVersion.IFC2x3 ),
                new IfcVersionAttributes( IFCVersion.IFC4 ),
                new IfcVersionAttributes( IFCVersion.IFC4RV ),
                new IfcVersionAttributes( IFCVersion.IFCCOBIE ),
                new IfcVersionAttributes( IFCVersion.IFC2x3FM ),
                new IfcVersionAttributes( IFCVersion.IFC2x3GSA ),
                new IfcVersionAttributes( IFCVersion.IFC2x3BFM )
            };
            // This addition brings the list to nine versions, with IFC4DTV last.
            IfcVersions.Add(new IfcVersionAttributes(IFCVersion.IFC4DTV));
            FileTypes = new List<IFCFileFormat>{
                IFCFileFormat.Ifc,
                IFCFileFormat.IfcXML,
                IFCFileFormat.IfcZIP,
                IFCFileFormat.IfcXMLZIP
            };

            var phases = document.Phases;

            // The InvalidElementId entry comes first so that a configuration without a concrete
            // phase still has a match. After it, the document's phases follow in enumeration
            // order.
            Phases = new List<IfcPhaseAttributes>
            {
                new IfcPhaseAttributes(ElementId.InvalidElementId, document)
            };
            foreach (Element phase in phases)
            {
                Phases.Add(new IfcPhaseAttributes(phase.Id, document));
            }

            // The list holds levels 0, 1 and 2, in that order.
            SpaceBoundariesLevels = new List<IfcSpaceBoundariesAttributes>
            {
                new IfcSpaceBoundariesAttributes(0),
                new IfcSpaceBoundariesAttributes(1),
                new IfcSpaceBoundariesAttributes(2)
            };

            LevelsOfDetail = new List<LevelOfDetailAttributes>
            {
                new LevelOfDetailAttributes( 0.25 ),
                new LevelOfDetailAttributes( 0.5 ),
                new LevelOfDetailAttributes( 0.75 ),
                new LevelOfDetailAttributes( 1.0 )
            };
        }
        private void BrowseMappingTable()
        {
            // Joining the resource text with "|*.txt" makes a single filter entry that shows only
            // .txt files.
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".txt",
                Filter = Autodesk.Revit.IfcExport.IFCExporterUIOverride_Resources.UserDefinedParameterMappingTable
                             + "|*.txt"
            };
            // The dialog is seeded only when a path is already set. A folder that no longer exists
            // keeps the dialog's default folder, and a missing file leaves the name box empty.
            if (!string.IsNullOrWhiteSpace(ExportUserDefinedParameterMappingFileName))
            {
                string dirName = Path.GetDirectoryName(ExportUserDefinedParameterMappingFileName);
                if (Directory.Exists(dirName))
                {
                    openFileDialog.InitialDirectory = dirName;
                }
                if (File.Exists(ExportUserDefinedParameterMappingFileName))
                {
                    openFileDialog.FileName = Path.GetFileName(ExportUserDefinedParameterMappingFileName);
                }
            }
            // ShowDialog returns a nullable bool, so a null result and false are both treated as
            // cancel.
            var userClickedOk = openFileDialog.ShowDialog();
            if (userClickedOk == true)
            {
                // Assigning through the property, rather than the configuration, raises the change
                // notification that refreshes the bound text.
                ExportUserDefinedParameterMappingFileName = openFileDialog.FileName;
            }
        }
        /// <summary>
        /// This follows the same seed, show and store sequence as BrowseMappingTable, but for the
        /// user-defined property sets file.
        /// </summary>
        private void BrowsePropertySets()
        {
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".txt",
                Filter = Autodesk.Revit.IfcExport.IFCExporterUIOverride_Resources.UserDefinedParameterSets
                             + "|*.txt"
            };
            if (!string.IsNullOrWhiteSpace(ExportUserDefinedPsetsFileName))
            {
                string dirName = Path.GetDirectoryName(ExportUserDefinedPsetsFileName);
                if (Directory.Exists(dirName))
                {
                    openFileDialog.InitialDirectory = dirName;
                }
                if (File.Exists(ExportUserDefinedPsetsFileName))
                {
                    openFileDialog.FileName = Path.GetFileName(ExportUserDefinedPsetsFileName);
                }
            }
            var userClickedOk = openFileDialog.ShowDialog();
            if (userClickedOk == true)
            {
                ExportUserDefinedPsetsFileName = openFileDialog.FileName;
            }
        }
    }
}
