/*
 * Classifies and unwraps exceptions from service calls. IsPermissionException compares the type
 * name in a WCF fault's detail with five authorization and lockout exception types. Unwrap strips
 * wrapper exceptions down to the one underneath.
 */
using PriraTix.JalsaBex.Data.Exceptions;
using System;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Markup;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
	public class ExceptionHelper

	{
		public static bool IsPermissionException(Exception ex)
		{
			var isPermissionException = false;

			// Only a FaultException<ExceptionDetail> that has a detail yields a type name; any
			// other exception, or null, gives null and the result stays false.
			var type = (ex as FaultException<ExceptionDetail>)?.Detail?.Type;
			if (type != null)
			{
				if (type == typeof(ProjectNotAuthorizedException).FullName
						|| type == typeof(HubNotAuthorizedException).FullName
						|| type == typeof(UserNotAuthorizedException).FullName
						|| type == typeof(IssueNotAuthorizedException).FullName
						|| type == typeof(UserAccountLockedException).FullName
					)
				{
					isPermissionException = true;
				}
			}

			return isPermissionException;
		}

		/// <summary>
		/// The exception behind the wrappers that reflection, tasks and XAML loading put around it.
		/// </summary>
		public static Exception Unwrap(Exception exception)
		{
			// Stops at the first exception that is not one of the three wrappers or has no inner
			// exception, so an AggregateException with several inners yields only its first.
			while (exception is TargetInvocationException or AggregateException or XamlParseException && exception.InnerException != null)
			{
				exception = exception.InnerException;
			}

			return exception;
		}
	}
}
