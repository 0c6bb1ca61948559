/*
 * Registers a debug command whose label says it outputs camera information; executing it forwards
 * to DebugSnipTool.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;
using System.Diagnostics;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	internal class DebugCommand : TeklaApplicationCommand
	{
		public DebugCommand(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel) : base(teklaClient, jalsaBexViewModel, "Debug - output camera information")
		{
			// The can-execute predicate ignores its argument and returns true, so this command is
			// never disabled.
			base.Command = new RelayCommand(new System.Action(this.ExecuteCommand), (object o) => true);
		}

		private void ExecuteCommand()
		{
			this.DebugSnipTool();
		}

		private void DebugSnipTool()
		{
		}
	}
}
