/*
 * Describes a viewpoint camera: position, direction and up vector as points, a projection type, a
 * field of view plus optional FOV and orthographic sizes, and a view-to-world scale, each member
 * marked for data contract serialization.
 */
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface ICameraInformation
	{
		[DataMember]
		CameraViewType CameraViewType { get; set; }
		[DataMember]
		IPoint3D Direction { get; set; }
		[DataMember]
		double FieldOfView { get; set; }
		[DataMember]
		double? FOV { get; set; }
		[DataMember]
		double? OrthoHeight { get; set; }
		[DataMember]
		double? OrthoWidth { get; set; }
		[DataMember]
		bool HasValue { get; }
		[DataMember]
		IPoint3D Position { get; set; }
		[DataMember]
		IPoint3D UpVector { get; set; }
		[DataMember]
		double ViewToWorldScale { get; set; }
	}
}
