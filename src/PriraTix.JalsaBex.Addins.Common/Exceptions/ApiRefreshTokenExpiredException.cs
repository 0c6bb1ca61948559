/*
 * Parameterless exception type; the condition is detected by catching the type itself.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  public class ApiRefreshTokenExpiredException : Exception
  {
    public ApiRefreshTokenExpiredException() { }
  }
}
