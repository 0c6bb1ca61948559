/*
 * Enumerates camera projection kinds, with zero reserved for undefined.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public enum CameraViewType
	{
		Undefined = 0,
		Orthogonal,
		Perspective
	}
}
