using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// A saved issue filter of the user or shared in the project.
/// </summary>
public class UserTemplateModel
{
    /// <summary>
    /// Id, Name and IsShared are read from the detail once, here; they do not follow later changes
    /// to it.
    /// </summary>
    public UserTemplateModel(UserTemplateDetail template)
    {
        Id = template.Id;
        Name = template.Name;
        IsShared = template.IsShared;
        IssueFilterTemplate = template.IssueFilterTemplate;
    }

    public int Id { get; }

    public string Name { get; }

    public bool IsShared { get; }

    /// <summary>
    /// Label shown for IsShared, read from the resources on each get.
    /// </summary>
    public string IsSharedDescription => IsShared ? Properties.Resources.UserTemplate_Shared : Properties.Resources.UserTemplate_Personal;

    public IssueFilterTemplateDetail IssueFilterTemplate { get; }
}
