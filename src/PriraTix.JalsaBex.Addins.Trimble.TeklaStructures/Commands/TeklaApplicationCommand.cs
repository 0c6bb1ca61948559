/*
 * Base class for the Tekla commands. It keeps the Tekla client and the main view model passed to
 * its constructor and hands the display text to ApplicationCommand. It also offers helpers that
 * subclasses use in their execute and can-execute logic.
 */
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	internal class TeklaApplicationCommand : ApplicationCommand
	{
		protected TeklaClient TeklaClient { get; }

		protected JalsaBexViewModel ViewModel { get; }

		public TeklaModelInformationProvider TeklaModelInformationProvider
		{
			get
			{
				// Because this is an as cast, the property is null when the view model holds a
				// provider of some other type.
				return this.ViewModel.ModelInformationProvider as TeklaModelInformationProvider;
			}
		}

		public TeklaApplicationCommand(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel, string text) : base(text)
		{
			this.TeklaClient = teklaClient;
			this.ViewModel = jalsaBexViewModel;
		}

		/// <summary>
		/// Commands built through this overload get an empty display text.
		/// </summary>
		public TeklaApplicationCommand(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel) : this(teklaClient, jalsaBexViewModel, string.Empty)
		{
		}

		protected bool HasProjectSelected()
		{
			return this.ViewModel.SelectedProject != null;
		}
	}
}
