/*
 * Carries the captured data for a viewpoint update: source, view and model names, snapshot bytes,
 * both camera kinds, view state, sheet details, manual location and source context. Nothing here
 * enforces which camera is filled.
 */
using PriraTix.JalsaBex.Common.SharedTypes;

using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
  public class ViewpointPendingUpdateData
  {
    public SourceType Source { get; set; }
    public string ViewName { get; set; }
    public string ModelName { get; set; }
    public byte[] SnapshotBytes { get; set; }
    public OrthogonalCamera OrthogonalCamera { get; set; }
    public PerspectiveCamera PerspectiveCamera { get; set; }
    public ViewpointViewStateDetail ViewState { get; set; }
    public ViewType ViewType { get; set; }
    public string ViewUniqueId { get; set; }
    public bool WasCreatedFromSheetInstance { get; set; }
    public string RevitSheetUniqueId { get; set; }
    public Point3D ManualLocation { get; set; }

    public SourceContextInformation SourceContextInformation { get; set; }


    /// <summary>
    /// Only ViewState and SourceContextInformation start non-null; every other reference property
    /// starts null.
    /// </summary>
    public ViewpointPendingUpdateData()
    {
      ViewState = new ViewpointViewStateDetail();
      SourceContextInformation = new SourceContextInformation();
    }
  }
}
