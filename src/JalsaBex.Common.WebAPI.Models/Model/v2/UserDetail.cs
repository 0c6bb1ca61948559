/*
 * Extends UserSummary with the last web and add-in login times, which can be null. It also adds
 * the activation state, application settings and a list of per-add-in settings.
 */
using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserDetail : UserSummary
    {
        public DateTime? LastWebLogin { get; set; }

        public DateTime? LastAddinLogin { get; set; }

        public bool IsActivated { get; set; }

        public UserApplicationSettingsSummary UserApplicationSettingsSummary { get; set; }

        public List<UserAddinSettings> UserAddinSettings { get; set; }
    }
}
