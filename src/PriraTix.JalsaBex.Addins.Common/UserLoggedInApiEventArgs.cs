/*
 * Login event data that adds an optional OAuth token response; the base parameterless constructor
 * runs, so User stays null until set.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using PriraTix.JalsaBex.Addins.Common.Models;
using ResponseToken = PriraTix.JalsaBex.Addins.Common.Models.Authentication.OAuthTokenResponse;

public class UserLoggedInApiEventArgs(ResponseToken? responseToken) : UserLoggedInEventArgs
{
    #region Constructors

    public UserLoggedInApiEventArgs() : this(null)
    {
    }

    #endregion

    #region Public properties

    public ResponseToken? ResponseToken { get; set; } = responseToken;

    #endregion
}
