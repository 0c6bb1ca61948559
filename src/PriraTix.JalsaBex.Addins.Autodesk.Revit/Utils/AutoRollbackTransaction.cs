/*
 * Wraps a Revit transaction that starts in the constructor. Dispose rolls it back unless Commit or
 * RollBack already ended it, so a using block that exits early or throws leaves no changes behind.
 */
using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
	public sealed class AutoRollbackTransaction : System.IDisposable {
		private readonly Transaction transaction;

		public AutoRollbackTransaction(Document document, string name) {
			transaction = new Transaction(document, name);
			transaction.Start();
		}

		public void Commit()
		{
			transaction.Commit();
		}

		public void RollBack()
		{
			transaction.RollBack();
		}

		public void Dispose() {
			if (transaction == null) { return; }
			if (transaction.HasStarted() && !transaction.HasEnded()) {
				transaction.RollBack();
			}
			transaction.Dispose();
		}
	}
}
