/*
 * Enumerates the reasons a login attempt can be reported as failed.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public enum LoginFailedReason
	{
		InvalidCredentials,
		UserLocked
	}
}
