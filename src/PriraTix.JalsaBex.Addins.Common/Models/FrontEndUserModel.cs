/*
 * Wraps an external-service user and exposes its id, email and display names. Every property reads
 * the wrapped user each time it is called.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// A project user as the panel lists and notifies it.
/// </summary>
public class FrontEndUserModel : INotifiableEntity
{
    private readonly User user;

    public FrontEndUserModel(ProjectUser projectUser)
        : this(projectUser.User)
    {
    }

    public FrontEndUserModel(User user)
    {
        this.user = user;
    }

    public int? Id => user.Id;

    public string Email => user.Email;

    /// <summary>
    /// When the first or last name is missing, Trim drops the extra space.
    /// </summary>
    public string DisplayName => $"{user.FirstName} {user.LastName}".Trim();

    /// <summary>
    /// This returns the name followed by the email in parentheses, and FullName returns the same
    /// string.
    /// </summary>
    public string ConcatenateNameAndEmail => $"{DisplayName} ({Email})";

    public string FullName => ConcatenateNameAndEmail;

    /// <summary>
    /// The name and email are joined by a space without parentheses, so a search can match either
    /// one.
    /// </summary>
    public string SearchName => $"{DisplayName} {Email}";
}
