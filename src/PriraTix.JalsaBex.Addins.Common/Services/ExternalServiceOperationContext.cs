/*
 * Scopes an outgoing WCF call on a channel, optionally adding a project id header and a
 * UI-language header to the message. Creating the OperationContextScope makes it
 * OperationContext.Current, which is why the headers are added only after the scope exists.
 * Disposing it restores the previous context, so it is meant to wrap the call in a using block on
 * the thread that created it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
	public sealed class ExternalServiceOperationContext : IDisposable
	{
		private readonly int projectId;
		private readonly OperationContextScope scope;

		public ExternalServiceOperationContext(int projectId, IContextChannel channel)
		{
			this.projectId = projectId;
			scope = new OperationContextScope(channel);

			CreateProjectIdHeader();
			CreateLanguageHeader();
		}

		/// <summary>
		/// This overload adds no headers, so projectId stays 0 and is never sent.
		/// </summary>
		public ExternalServiceOperationContext(IContextChannel channel)
		{
			scope = new OperationContextScope(channel);
		}

		public void Dispose()
		{
			scope.Dispose();
		}

		private static void CreateLanguageHeader()
		{
			// The current UI culture name, such as "fr-FR", is sent under the same namespace as
			// the project id.
			var languageValue = Thread.CurrentThread.CurrentUICulture.Name;
			var mh = MessageHeader.CreateHeader("Language", "http://www.vendor.example/", languageValue);
			OperationContext.Current.OutgoingMessageHeaders.Add(mh);
		}

		private void CreateProjectIdHeader()
		{
			var mh = MessageHeader.CreateHeader("ProjectId", "http://www.vendor.example/", projectId);
			OperationContext.Current.OutgoingMessageHeaders.Add(mh);
		}
	}
}
