/*
 * HTTP verbs the add-ins use; GetMethod maps each one to RestSharp's Method.
 */
namespace PriraTix.JalsaBex.Addins.Common.Services;

public enum RestMethod
{
    Get,
    Post,
    Put,
    Patch,
    Delete
}
