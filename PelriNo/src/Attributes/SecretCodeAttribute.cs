/*
 * Marker attribute for properties with no constructor arguments; it carries no data, only its
 * presence.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SecretCodeAttribute : Attribute
    {
        public SecretCodeAttribute() { }
    }
}
