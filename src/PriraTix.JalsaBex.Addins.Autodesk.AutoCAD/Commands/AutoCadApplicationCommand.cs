using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Autodesk.AutoCAD.ApplicationServices;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    /// <summary>
    /// Base command for all application commands that will be executed within AutoCAD
    /// </summary>
    public class AutoCadApplicationCommand : CadApplicationCommand
    {
        /// <summary>
        /// Gets the Model Information Provider for AutoCAD
        /// </summary>
        protected AutoCadInformationProvider ModelInformationProvider => (AutoCadInformationProvider)this.RootViewModel.ModelInformationProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoCadApplicationCommand"/> class.
        /// </summary>
        /// <param name="rootViewModel">
        /// The root View Model of that command.
        /// </param>
        public AutoCadApplicationCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel)
        {
        }

        /// <summary>
        /// The caption is passed on to the base command.
        /// </summary>
        public AutoCadApplicationCommand(JalsaBexViewModel rootViewModel, string caption)
            : base(rootViewModel, caption)
        {
            
        }

        /// <summary>
        /// Any open drawing counts as a supported view. The kind of view is not checked.
        /// </summary>
        protected override bool IsActiveViewSupported()
        {
            return DocumentHelper.GetActiveDocument() != null;
        }

        /// <summary>
        /// Only checks project selection. Subclasses may override this to add conditions.
        /// </summary>
        public virtual bool CanExecuteCommandBase()
        {
            return this.HasValidProjectSelected();
        }
    }
}
