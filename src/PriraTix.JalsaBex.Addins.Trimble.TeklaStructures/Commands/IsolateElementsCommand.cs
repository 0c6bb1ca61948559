/*
 * Makes the Isolate Elements command, which hides the open model's objects except those matching
 * the issue's current viewpoint elements. The command can run only while Tekla Structures is
 * connected and the viewpoint has selected elements. Running it loads the element info, maps the
 * ids to model objects, and changes temporary transparency only if any object was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using JalsaBex.Common.BIMModeling;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	/// <summary>
	/// Hides every object of the model but the elements selected in the issue's viewpoint.
	/// </summary>
	internal class IsolateElementsCommand : TeklaApplicationCommand
	{
		public IsolateElementsCommand(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel) : base(teklaClient, jalsaBexViewModel, "Isolate Elements")
		{
			base.Command = new RelayCommand<IssueViewModel>(new System.Action<IssueViewModel>(this.ExecuteCommand), new System.Predicate<IssueViewModel>(this.CanExecuteCommand));
		}

		private bool CanExecuteCommand(IssueViewModel obj)
		{
			PriraTix.JalsaBex.Data.ExternalServiceObjects.IssueViewpoint issueViewpoint = obj?.CurrentViewpoint?.Viewpoint;
			return this.TeklaClient.IsConnected && issueViewpoint != null && issueViewpoint.HasSelectedElements;
		}

		/// <summary>
		/// The method is async void, so the catch below is the only place its errors are handled,
		/// including those from the awaited load.
		/// </summary>
		private async void ExecuteCommand(IssueViewModel issueVm)
		{
			try
			{
				await issueVm.CurrentViewpoint.LoadSelectedElementsInfo();
				List<ModelObject> modelObjects = this.FindModelObjects(issueVm.CurrentViewpoint.SelectedElementsInfo);
				// When no object matches, nothing is hidden and the user's view stays as it was.
				if (modelObjects.Count == 0)
				{
					MessageBox.Show("None of the issue's elements was found in this model.", "Telrevex Konekt", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}
				// Everything is hidden first and the matches are shown after. In the other order
				// the matches would be hidden too.
				ModelObjectVisualization.SetTransparencyForAll(TemporaryTransparency.HIDDEN);
				ModelObjectVisualization.SetTransparency(modelObjects, TemporaryTransparency.VISIBLE);
			}
			catch (Exception exception)
			{
				this.ViewModel.DisplayUnhandledException(Resources.Error_Unexpected, exception);
			}
		}

		/// <summary>
		/// The model's objects whose GUID is one of the elements' ids (IFC GUIDs, in either form).
		/// </summary>
		private List<ModelObject> FindModelObjects(SelectedElementsInfo selectedElementsInfo)
		{
			// A null info gives an empty list. Ids that do not convert, and GUIDs with no object
			// in the model, are dropped.
			return (selectedElementsInfo?.SelectedElements ?? new List<DocumentSelectedElements>())
				.SelectMany(d => d.ElementsId)
				.Select(id => GuidConverter.Convert(id, ElementIdFormat.IfcLongGuid))
				.Where(id => id != null)
				.Select(id => this.TeklaClient.Model.SelectModelObject(new Identifier(Guid.Parse(id))))
				.Where(o => o != null)
				.ToList();
		}
	}
}
