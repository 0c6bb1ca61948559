/*
 * A project's id and name plus the user's ProjectUser; the obsolete Role gives way to
 * ProjectUser.Role.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectSummary : IIdNameProperty
    {
        [Obsolete("2018-03-01: Use ProjectUser.Role instead.")]
        UserRole Role { get; set; }
        IProjectUser ProjectUser { get; set; }

    }
}
