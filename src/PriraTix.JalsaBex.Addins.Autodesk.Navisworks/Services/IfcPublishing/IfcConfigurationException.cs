/*
 * Reports configuration problems, such as a missing bundle or missing built-in files, with a
 * message only.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public class IfcConfigurationException : Exception
    {
        public IfcConfigurationException(string message) : base(message)
        {
        }
    }
}
