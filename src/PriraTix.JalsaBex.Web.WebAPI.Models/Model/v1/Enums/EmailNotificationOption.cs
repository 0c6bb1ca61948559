/*
 * How often email notifications are sent. Each Display attribute supplies a key that is looked up
 * in the Resources class for the shown label, so NoNotification displays the DoNotNotifyMe entry.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum EmailNotificationOption
    {
        [Display(Name = "Immediatly", ResourceType = typeof(Properties.Resources))]
        Immediatly = 0,

        [Display(Name = "Daily", ResourceType = typeof(Properties.Resources))]
        Daily = 1,

        [Display(Name = "Weekly", ResourceType = typeof(Properties.Resources))]
        Weekly = 2,

        [Display(Name = "DoNotNotifyMe", ResourceType = typeof(Properties.Resources))]
        NoNotification = 3
    }
}
