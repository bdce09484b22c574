using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// The marked member identifies the object when it is serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SerializationKeyAttribute : Attribute
    {
    }
}
