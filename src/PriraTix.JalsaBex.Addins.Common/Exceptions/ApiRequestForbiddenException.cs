/*
 * Parameterless exception type that carries no message; only its type conveys the condition.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Exceptions
{
  public class ApiRequestForbiddenException : Exception
  {
    public ApiRequestForbiddenException() { }
  }
}
