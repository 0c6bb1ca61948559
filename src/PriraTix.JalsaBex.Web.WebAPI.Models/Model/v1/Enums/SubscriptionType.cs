/*
 * Subscription period, labelled through Resources keys. Monthly is zero, so an unset field reads
 * as Monthly.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum SubscriptionType
    {
        [Display(Name="SubscriptionType_Monthly", ResourceType=typeof(Properties.Resources))]
        Monthly = 0,

        [Display(Name = "SubscriptionType_Yearly", ResourceType=typeof(Properties.Resources))]
        Yearly =1
    }
}
