/*
 * Event data for an IFC setup update: a status text and an optional reason why IFC will not be
 * published; CanPublish is true only when that reason is null or empty.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

public class IfcSetupUpdatedEventArgs : EventArgs
{
    public string Status { get; }
    public string? WillNotPublishIfcReason { get; }
    
    public bool CanPublish => string.IsNullOrEmpty(WillNotPublishIfcReason);

    public IfcSetupUpdatedEventArgs()
    {
    }

    public IfcSetupUpdatedEventArgs(string status, string? willNotPublishIfcReason)
    {
        Status = status;
        WillNotPublishIfcReason = willNotPublishIfcReason;
    }
}
