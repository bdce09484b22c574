// Stand-in for Fasterflect, the reflection helper library: creating an instance of a type through
// System.Reflection.
using System;

namespace Fasterflect
{
    public static class ConstructorExtensions
    {
        /// <summary>Creates an instance of the type with the constructor that fits the arguments.</summary>
        public static object CreateInstance(this Type type, params object[] parameters) =>
            Activator.CreateInstance(type, parameters);
    }
}
