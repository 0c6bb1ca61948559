using PriraTix.JalsaBex.Data.Exceptions;
using System;
using System.ServiceModel;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
	public class ExceptionHelper

	{
		public static bool IsPermissionException(Exception ex)
		{
			var isPermissionException = false;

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
	}
}
