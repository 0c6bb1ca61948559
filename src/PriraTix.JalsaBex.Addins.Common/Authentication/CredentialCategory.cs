namespace PriraTix.JalsaBex.Addins.Common.Authentication;

/// <summary>
/// Keeps credentials for interactive sign-in apart from those used by the publish scheduler.
/// </summary>
public enum CredentialCategory
{
    /// <summary>
    /// Used for interactive user authentication
    /// </summary>
    Interactive,

    /// <summary>
    /// Used for publish scheduler
    /// </summary>
    PublishScheduler
}
