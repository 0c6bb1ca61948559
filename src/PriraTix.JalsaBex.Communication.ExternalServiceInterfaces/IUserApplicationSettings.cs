/*
 * Application settings for a user, holding its view-in-model behavior options.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IUserApplicationSettings
    {        
        IViewInModelBehavior ViewInModelBehavior { get; set; }
    }
}
