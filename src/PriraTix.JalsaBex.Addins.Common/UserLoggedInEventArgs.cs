/*
 * Event data for a login that holds the user model if one is known; either constructor may leave
 * User null.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System;
using PriraTix.JalsaBex.Addins.Common.Models;

public class UserLoggedInEventArgs : EventArgs
{
    #region Constructors

    public UserLoggedInEventArgs()
    {
    }

    public UserLoggedInEventArgs(UserApiModel? user)
    {
        User = user;
    }

    #endregion

    #region Public properties

    public UserApiModel? User { get; set; }

    #endregion
}
