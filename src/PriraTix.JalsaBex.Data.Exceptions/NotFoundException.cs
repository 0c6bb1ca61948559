using System;

namespace PriraTix.JalsaBex.Data.Exceptions
{
    /// <summary>
    /// Not marked [Serializable] and has no deserialization constructor, unlike the others.
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException() { }

        public NotFoundException(string message) : base(message) { }
    }
}
