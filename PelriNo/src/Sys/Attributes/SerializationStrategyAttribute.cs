using System;
using PelriNo.Sys;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// How the marked member or class takes part when an object is serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SerializationStrategyAttribute : Attribute
    {
        public SerializeStrategy Strategy { get; private set; }

        public SerializationStrategyAttribute(SerializeStrategy strategy)
        {
            Strategy = strategy;
        }
    }
}
