/*
 * Converts the Web API's models into the older external-service objects and view models, and a
 * pending viewpoint update into the API's viewpoint input. Most methods copy fields one by one
 * into a new object. The attribute mapping keeps only the first predefined value. The attachment
 * mapping turns a missing size into zero. The status mapping takes the access flag from the
 * caller, because the API status itself does not carry it.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using ExternalServiceObjects = PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Extensions;

/// <summary>
/// Maps the add-ins' objects to the Web API's models and the Web API's models to the WCF-era objects the panel shows.
/// </summary>
public static class ApiMappingExtensions
{
    /// <summary>
    /// Two fields are renamed on the way: ViewState becomes ViewpointViewState, and ManualLocation
    /// becomes PinpointPosition.
    /// </summary>
    public static ViewpointInput ToViewpointInput(this ViewpointPendingUpdateData data) => new()
    {
        ViewType = data.ViewType,
        PerspectiveCamera = data.PerspectiveCamera,
        OrthogonalCamera = data.OrthogonalCamera,
        ViewpointViewState = data.ViewState,
        PinpointPosition = data.ManualLocation,
        ViewName = data.ViewName,
        ModelName = data.ModelName,
        ViewUniqueId = data.ViewUniqueId,
        Source = data.Source,
        WasCreatedFromSheetInstance = data.WasCreatedFromSheetInstance,
        RevitSheetUniqueId = data.RevitSheetUniqueId,
        SourceContextInformation = data.SourceContextInformation
    };

    public static ExternalServiceObjects.IssuePriority ToExternalPriority(this ProjectIssuePriority priority) => new()
    {
        Id = priority.Id,
        Name = priority.Name,
        Color = priority.Color,
        Order = priority.Order
    };

    /// <param name="hasAccess">Whether the user may set issues to this status.</param>
    public static ExternalServiceObjects.IssueStatus ToExternalStatus(this ProjectIssueStatus status, bool hasAccess) => new()
    {
        Id = status.Id,
        Name = status.Name,
        Color = status.Color,
        HasAccess = hasAccess
    };

    public static ExternalServiceObjects.IssueType ToExternalType(this ProjectIssueType type) => new()
    {
        Id = type.Id,
        Name = type.Name,
        Color = type.Color
    };

    public static ExternalServiceObjects.IssueProjectAttribute ToExternalIssueProjectAttribute(this IssueProjectAttribute attribute)
    {
        // Only the first predefined value is kept, and only its Id and Color. For example, values
        // [A, B] map to A alone. A null or empty list leaves IssueProjectAttributeValue null.
        var predefinedValue = attribute.PredefinedValues?.FirstOrDefault();
        return new ExternalServiceObjects.IssueProjectAttribute
        {
            Id = attribute.Id,
            Name = attribute.Name,
            IsMandatory = attribute.IsMandatory,
            FreeFormValue = attribute.TextValue,
            IssueProjectAttributeValue = predefinedValue is null
                ? null
                : new ExternalServiceObjects.IssueProjectAttributeValue { Value = predefinedValue.Id, Color = predefinedValue.Color }
        };
    }

    public static ExternalServiceObjects.User ToExternalUser(this UserSummary user) => new()
    {
        Id = user.Id,
        Email = user.Email,
        FirstName = user.FirstName,
        LastName = user.LastName
    };

    /// <summary>
    /// The global:: prefix is needed because inside this namespace the name JalsaBex would resolve
    /// to PriraTix.JalsaBex. A null Size is stored as 0.
    /// </summary>
    public static AttachmentViewModel ToExternalAttachmentViewModel(this global::JalsaBex.Common.WebAPI.Models.Model.v2.Common.Attachment attachment) => new()
    {
        Id = attachment.Id,
        Name = attachment.Name,
        Size = attachment.Size ?? 0,
        Url = attachment.Url
    };
}
