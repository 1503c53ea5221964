using System;

namespace CrossProduct.Common
{
    /// <summary>
    /// A failure of the HL7 data layer.
    /// </summary>
    public class HL7DBException : Exception
    {
        public HL7DBException(string message) : base(message) { }

        public HL7DBException(string message, Exception inner) : base(message, inner) { }
    }
}
